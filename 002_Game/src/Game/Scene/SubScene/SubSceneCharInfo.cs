/*
 * Shows the player's character sheet sub-scene and an avatar model beside it. On enable it asks
 * PanelManager to load "panel_charinfo" under the center anchor and, while no avatar exists,
 * starts a coroutine that builds one. The panel callback and the build coroutine each add 0.5 to
 * Progress. After that the panel's events drive the scene. Back or Esc hides the avatar and plays
 * the leaving tween, and a tween finish with value 2 marks the scene done. The two tabs show or
 * hide the avatar and forward a bool through this scene's Event.
 */
using System;
using System.Collections;
using UnityEngine;
using TitanUtil;
using Game.Play;
using Game.Play.Attrs;
using Game.Play.Currency;
using Game.Form;
using Game.Form.Table;
using Game.Form.Row;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Core.Gui.Panel;
using Game.Core.Model.Character;
using Game.Gui.Panel;

namespace Game.Scene.SubScene
{
    /// <summary>
    /// Carries a single untyped payload, so listeners must cast Value themselves; in this file the
    /// payload is always a bool.
    /// </summary>
    public sealed class SubSceneCharInfoEvent : EventBase
    {
        /// <summary>
        /// Event id dispatched by the tab handlers: CharOnClick sends true and PlayerOnClick sends
        /// false.
        /// </summary>
        public const int HOME_CHANGESCENE_WITH_BOOL = 1;

        private object _value;

        public SubSceneCharInfoEvent() { }
        public SubSceneCharInfoEvent(object value) { _value = value; }

        public object Value { get { return _value; } }
    }

    public class SubSceneCharInfo : SceneBase
    {
        [SerializeField]
        private Transform _centerAnchor;

        [SerializeField]
        private Transform _alanPosition;

        /// <summary>
        /// Prefix for the names of the built parts; for example it yields "ala_00000_body" for the
        /// base part and "ala_controller_00" for the animator controller.
        /// </summary>
        private string _alanModelName = "ala";
        /// <summary>
        /// Stays null until LoadCharAvg succeeds, which is why every use is null-checked.
        /// </summary>
        private CharCtrl _alanCtrller;

        /// <summary>
        /// Created in OnSceneAwake and set to null in OnSceneDestroy; the tab handlers dispatch
        /// through it.
        /// </summary>
        public EventDispatcher<SubSceneCharInfoEvent> Event { get; private set; }


        protected override void OnSceneAwake()
        {
            Event = new EventDispatcher<SubSceneCharInfoEvent>();
            SceneName = "char_info";
        }

        protected override void OnSceneStart() { }

        protected override void OnSceneUpdate() { }

        protected override void OnSceneEnabled()
        {
            // Panel setup finishes asynchronously in OnPanelLoaded, so on first enable
            // _panelCharInfo is still null when this returns.
            PanelManager.Instance.LoadPanelAndSwitch("panel_charinfo", _centerAnchor, OnPanelLoaded);

            // An avatar built on an earlier enable is reused. If an earlier build failed, the
            // field is still null and the build runs again.
            if (_alanCtrller == null)
            {
                StartCoroutine(LoadCharAvg());
            }

            ///Init input keys event
            SceneGlobal.Instance.Event.AddListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        protected override void OnSceneDisabled()
        {
            // The panel may not have finished loading yet, so a disable before OnPanelLoaded skips
            // this cleanup.
            if (_panelCharInfo != null)
            {
                _panelCharInfo.Event.RemoveListener(PanelCharInfoEventType.BACK_ON_CLICK, HomeOnClick);
                _panelCharInfo.gameObject.SetActive(false);
            }

            if (_alanCtrller != null)
            {
                _alanCtrller.gameObject.SetActive(false);
            }

            ///Remove input keys event
            SceneGlobal.Instance.Event.RemoveListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        protected override void OnSceneDestroy()
        {
            // During shutdown the avatar is not destroyed and the fields are left as they are.
            if (GameRuntime.IsShuttingDown) { return; }
            if (_alanCtrller != null)
            {
                Destroy(_alanCtrller.gameObject);
                _alanCtrller = null;
            }
            _panelCharInfo = null;
            Event = null;
        }

        protected override void OnSceneSwitched() { }




        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            // The global Esc event reaches this handler even while the sub-scene is inactive, so
            // it is ignored then.
            if (!gameObject.activeInHierarchy) { return; }
            // Ignoring Esc while a tween plays keeps repeated presses from restarting the
            // transition.
            if (_panelCharInfo.isTweenPlaying) { return; }

            // Blocks further key input until PlayTweenFinished sees the finish value 2 and unlocks
            // it.
            SceneGlobal.Instance.InputKey.Lock = true;
            HomeOnClick(null);
        }











        #region Panel char_info
        /// <summary>
        /// Shared by the back button and Esc. It only starts the leaving tween; IsDone is set later
        /// in PlayTweenFinished.
        /// </summary>
        private void HomeOnClick(PanelCharInfoEvent e)
        {
            if (_alanCtrller != null)
            {
                _alanCtrller.gameObject.SetActive(false);
            }
            _panelCharInfo.PlayTweenGroup(PanelCharInfoTweenGroup.Leaving);
        }

        private void CharOnClick(PanelCharInfoEvent e)
        {
            if (_alanCtrller != null)
            {
                _alanCtrller.gameObject.SetActive(false);
            }

            Event.Dispatch(SubSceneCharInfoEvent.HOME_CHANGESCENE_WITH_BOOL, new SubSceneCharInfoEvent(true));
        }

        private void PlayerOnClick(PanelCharInfoEvent e)
        {
            if (_alanCtrller != null)
            {
                _alanCtrller.gameObject.SetActive(true);
            }

            Event.Dispatch(SubSceneCharInfoEvent.HOME_CHANGESCENE_WITH_BOOL, new SubSceneCharInfoEvent(false));
        }

        /// <summary>
        /// e.Value must be a boxed int. Only 2 sets IsDone and releases the input lock; any other
        /// value does nothing.
        /// </summary>
        private void PlayTweenFinished(PanelCharInfoEvent e)
        {
            if ((int)e.Value == 2)
            {
                IsDone = true;
                if (SceneGlobal.Instance.InputKey.Lock == true)
                {
                    SceneGlobal.Instance.InputKey.Lock = false;
                }
            }
        }

        /// <summary>
        /// The exception argument is not inspected; the panel is fetched again by name from
        /// PanelManager.
        /// </summary>
        private void OnPanelLoaded(string panelName, GameObject panelGo, PanelException exception, params object[] args)
        {
            switch (panelName)
            {
                case "panel_charinfo":
                    _panelCharInfo = PanelManager.Instance.GetPanel<PanelCharInfo>("panel_charinfo");
                    _panelCharInfo.Event.AddListener(PanelCharInfoEventType.BACK_ON_CLICK, HomeOnClick);
                    _panelCharInfo.Event.AddListener(PanelCharInfoEventType.CHAR_TAB_ON_CLICK, CharOnClick);
                    _panelCharInfo.Event.AddListener(PanelCharInfoEventType.PLAYER_TAB_ON_CLICK, PlayerOnClick);
                    _panelCharInfo.Event.AddListener(PanelCharInfoEventType.PLAY_TWEEN_FINISHED, PlayTweenFinished);
                    // The listeners are attached first so that this tween's finish event reaches
                    // PlayTweenFinished.
                    _panelCharInfo.PlayTweenGroup(PanelCharInfoTweenGroup.Entering);

                    //## Set player data to panel char info
                    SetPanelCharInfoData();

                    // This is one half of the loading progress; LoadCharAvg adds the other half,
                    // so both must run for the full 1.
                    Progress += 0.5f;
                    break;
            }
        }
        #endregion

        #region Set panel char info data
        /// <summary>
        /// Pushes every basic and battle attribute, the character profile, currency, counters and
        /// relationships into the panel in one pass.
        /// </summary>
        private void SetPanelCharInfoData()
        {
            PlayerAttrs attr = Player.Instance.PlayerAttrs;
            var basicArray = Enum.GetValues(typeof(BasicAttrType));
            foreach (BasicAttrType t in basicArray)
            {
                _panelCharInfo.SetBasicAttr(t, attr.GetBasicAttr(t));
                // Fatigue gets no equipment bonus. For the other attributes the bonus is current
                // minus original, e.g. 15 current and 12 original shows 3.
                if (t != BasicAttrType.Fatigue)
                {
                    int equipAttr = attr.GetBasicAttr(t) - attr.GetOriginalBasicAttr(t);
                    _panelCharInfo.SetBasicEquipAttr(t, equipAttr);
                }
            }
            var battleArray = Enum.GetValues(typeof(BattleAttrType));
            foreach (BattleAttrType t in battleArray)
            {
                _panelCharInfo.SetBattleAttr(t, attr.GetBattleAttr(t));
            }

            var dataTable = DesignTableManager.Instance.GetDesignTable<CharacterDesignTable>();
            CharacterDesignData data = dataTable.GetDesignData(Player.Instance.PlayerCommonInfo.CharId);
            // The name, birthday, height and measurement labels are left untouched when the
            // player's char id has no design row.
            if (data != null)
            {
                _panelCharInfo.SetCharName(data.fullName);
                _panelCharInfo.SetBirthdayLabel(data.birthday);
                _panelCharInfo.SetTallLabel(data.tall);
                _panelCharInfo.SetMeasurementsLabel(data.measurements);
            }

            _panelCharInfo.SetMoneyLabel(Player.Instance.PlayerCurrency.Balance(CurrencyType.Gold));
            _panelCharInfo.SetPlayerName(Player.Instance.PlayerAcc.Acc, Player.Instance.PlayerNaming.GetName());
            _panelCharInfo.SetLevel(Player.Instance.PlayerCommonInfo.Level);
            _panelCharInfo.SetRank(Player.Instance.PlayerCommonInfo.Rank);
            _panelCharInfo.SetAchievementPoint(Player.Instance.PlayerCommonInfo.AchievementPoint);
            _panelCharInfo.SetFinaleCount(Player.Instance.PlayerCommonInfo.FinaleCount);
            var albumTable = DesignTableManager.Instance.GetDesignTable<AlbumDesignTable>();
            // Shows unlocked CG against the album table's row count, e.g. 12 unlocked and 40 rows
            // gives "12 / 40".
            string unlockCGStr = string.Format("{0} / {1}", Player.Instance.PlayerCommonInfo.UnlockCG, albumTable.Count);
            _panelCharInfo.SetUnlockCG(unlockCGStr);
            _panelCharInfo.SetChampionTimes(Player.Instance.PlayerCommonInfo.ChampionTimes);
            _panelCharInfo.SetVictoryTimes(Player.Instance.PlayerCommonInfo.VictoryTimes);
            _panelCharInfo.SetSrEquipCount(Player.Instance.PlayerCommonInfo.SrEquipCount);

            _panelCharInfo.SetDesignData(DesignTableManager.Instance.GetDesignTable<SysMsgDesignTable>());

            // Sets one relationship entry per id in _rsCharId. The entry equal to the player's own
            // CharId passes the extra true flag.
            for (int i = 0; i < _rsCharId.Length; i++)
            {
                int charID = _rsCharId[i];
                int rs = Player.Instance.PlayerCommonInfo.GetRelationship(charID);
                if (charID == Player.Instance.PlayerCommonInfo.CharId)
                {
                    _panelCharInfo.SetRelationship(charID, rs, true);
                }
                else
                {
                    _panelCharInfo.SetRelationship(charID, rs);
                }
            }
        }
        #endregion


        #region Alan CharAvg
        /// <summary>
        /// Builds the avatar from the base body part and its animator controller, polling the
        /// request once per frame until it is done.
        /// </summary>
        private IEnumerator LoadCharAvg()
        {
            ///Build char
            CharBuilder builder = new CharBuilder(CharType.Avg, _alanModelName);
            builder.AddPartToBuild(CharPartType.Base, string.Format("{0}_00000_body", _alanModelName));
            builder.SetAnimCtrller(string.Format("{0}_controller_00", _alanModelName));
            BuildCharRequest req = builder.Build();
            while (!req.IsDone)
            {
                yield return null;
            }

            ///Handle char exception
            if (req.CharException != null)
            {
                // On failure _alanCtrller stays null, but Progress is still advanced below so
                // loading can complete.
                Log.Error("{0}", req.CharException.ToString());
            }
            else
            {
                _alanCtrller = req.CharCtrl;

                // Parents the avatar to the marker, copies the marker's world pose and resets the
                // scale. It starts hidden until the player tab shows it.
                _alanCtrller.transform.parent = _alanPosition;
                _alanCtrller.transform.position = _alanPosition.position;
                _alanCtrller.transform.rotation = _alanPosition.rotation;
                _alanCtrller.gameObject.transform.localScale = Vector3.one;
                _alanCtrller.gameObject.SetActive(false);

                ///Set layer to alan for render
                foreach (Transform t in _alanCtrller.transform)
                {
                    t.gameObject.layer = _alanPosition.gameObject.layer;
                }
            }

            // Reached on both success and failure.
            Progress += 0.5f;
        }
        #endregion

        #region Lib
        private PanelCharInfo _panelCharInfo;

        /// <summary>
        /// Character ids listed in the relationship section, in the order they are passed to the
        /// panel.
        /// </summary>
        private int[] _rsCharId = { 2, 3, 4,
                                  5, 6, 7,
                                  8, 9, 10
                                };
        #endregion
    }
}
