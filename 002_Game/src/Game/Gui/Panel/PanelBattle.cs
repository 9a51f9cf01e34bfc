/*
 * Drives the battle panel's on-screen sequence: an opening two-speaker dialogue, player and enemy
 * cut-ins, a damage comparison with counting numbers, a black-curtain transition, and a staged
 * result page with rank and rewards. A caller supplies design tables through SetDesignTable and
 * battle data through SetInfo, then calls the public Do* methods one after another. Those methods
 * either start coroutines or play NGUI tween groups keyed by TweenGroup. Init runs on every
 * enable: it wires listeners and builds one UIPlayTween per group only the first time, then resets
 * flags, labels and active states. User input leaves through the Event dispatcher, as
 * FASTER_ON_PRESS for the speed toggle and RESULT_ON_FINISHED for a click on the finished result
 * page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;

using Game.Gui.Component;

using Game.Play.Battle;
using Game.Form.Table;
using Game.Form.Row;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Call SetDesignTable and SetInfo before the Do* methods. Most of those methods read
    /// _performInfo with no null check, and a table lookup only goes ahead when its table has been
    /// set.
    /// </summary>
    public class PanelBattle : PanelBase
    {
        #region class, enum

        /// <summary>
        /// Format strings for the reward amount labels, with {0} taking the amount. An item amount
        /// of 3 reads x3 and an attribute amount of 3 reads +3.
        /// </summary>
        public class SystemText
        {
            public const string RewardItemAmount = "x{0}";
            public const string RewardAttrAmount = "+{0}";
        }

        /// <summary>
        /// Icon and text for one speaker of the opening dialogue. _alanDialogueInfo and
        /// _knightDialogueInfo each hold one.
        /// </summary>
        [Serializable]
        public class DialogueInfo
        {
            public UISprite Icon;
            public UILabel Dialogue;
        }

        /// <summary>
        /// Widgets for one side of the damage comparison. Bottom is the container shown for the
        /// cut-in, StgAdvantage and the two White sprites mark the side with the strategy
        /// advantage, Damage shows the counting total, and AtkEva is shown only on the winning
        /// side.
        /// </summary>
        [Serializable]
        public class DamageInfo
        {
            public GameObject Bottom;
            public UISprite KnightIcon;
            public UISprite AttrIcon;
            public UISprite StgAdvantage;
            public UISprite KnightWhite;
            public UISprite AttrWhite;
            public UILabel Strategy;
            public UILabel Damage;
            public UILabel AtkEva;
        }

        /// <summary>
        /// Name and amount labels for one reward slot on the result page.
        /// </summary>
        [Serializable]
        public class RewardInfo
        {
            public UILabel Name;
            public UILabel Amount;
        }

        /// <summary>
        /// Icon ids passed to AssignAtlasCtrl.SetIconAtlasById through ChangeUISpriteAtlasAndIcon.
        /// GetRankIconID picks one from a BattleRank value.
        /// </summary>
        private enum RankIcon
        {
            SS = 184,
            S = 185,
            A = 186,
            B = 187,
            C = 188,
        };

        /// <summary>
        /// Icon ids for the strategy attribute sprite, chosen by GetAttributeIconID from a
        /// BattleStrategy value.
        /// </summary>
        private enum AttributeIcon
        {
            Attack = 192,
            Precision = 193,
            Dodge = 194,
        }

        /// <summary>
        /// Each value is compared with the tweenGroup number on UITweener children. Init disables
        /// the tweeners whose group is one of these values and adds a UIPlayTween for every member,
        /// so a new member here also gets its own player.
        /// </summary>
        private enum TweenGroup
        {
            BlackCurtain = 1,
            ResultPage = 2,
            Rank = 3,
            Dialogue = 4,
            PlayerInfo = 5,
            EnemyInfo = 6,
            SwapInfo = 7,
            AtkEva = 8,
            Leave = 9,
        }

        #endregion

        #region const

        /// <summary>
        /// Character id used for the first speaker's icon in the character table, and as the
        /// speaker key for the assist dialogue lookup.
        /// </summary>
        private const int _ALAN_ID = 1;
        /// <summary>
        /// Seconds each dialogue line stays up before ShowDialoguePage moves on.
        /// </summary>
        private const float _DIALOGUE_ALAN = 2f;
        private const float _DIALOGUE_KNIGHT = 2f;
        /// <summary>
        /// Pause before a cut-in's advantage badge and container appear.
        /// </summary>
        private const float _CUTIN_DELAY = 0.8f;
        /// <summary>
        /// Length of the score count-up. ShowResultPage also waits this long after the score and
        /// after the rank.
        /// </summary>
        private const float _SCORE_ROLLING = 1f;
        /// <summary>
        /// Pause after each damage segment finishes counting, before the next segment starts.
        /// </summary>
        private const float _DAMAGE_DELAY = 0.15f;
        /// <summary>
        /// Seconds one damage segment takes to count up. ShowResultPage also uses it as the gap
        /// between its first steps.
        /// </summary>
        private const float _DAMAGE_ROLLING = 0.3f;
        /// <summary>
        /// Gap between each reward item, the money line and each attribute on the result page.
        /// </summary>
        private const float _REWARD_DELAY = 0.25f;

        /// <summary>
        /// Sprite names for the speed button. SKIP is shown while normal speed is active, and STOP
        /// while faster is active.
        /// </summary>
        private const string _FASTER_BUTTON_SKIP = "btn_SKIP";
        private const string _FASTER_BUTTON_STOP = "btn_STOP";

        #endregion

        #region field

        [SerializeField]
        private GameObject _dialoguePage;
        [SerializeField]
        private GameObject _resultPage;

        [SerializeField]
        private DialogueInfo _alanDialogueInfo;
        [SerializeField]
        private DialogueInfo _knightDialogueInfo;

        [SerializeField]
        private UILabel _resultEnemy;
        [SerializeField]
        private UILabel _resultResult;
        [SerializeField]
        private UILabel _resultScore;
        [SerializeField]
        private UISprite _resultRank;
        [SerializeField]
        private UISprite _resultMoneyIcon;
        [SerializeField]
        private UILabel _resultMoneyAmount;
        /// <summary>
        /// The array length sets how many reward items can be shown. ShowResultPage logs and skips
        /// any item whose index reaches the length.
        /// </summary>
        [SerializeField]
        private RewardInfo[] _resultItem = new RewardInfo[2];
        /// <summary>
        /// Attribute reward slots. Entries past this length are logged and skipped in the same way.
        /// </summary>
        [SerializeField]
        private RewardInfo[] _resultAttr = new RewardInfo[4];

        /// <summary>
        /// Collider whose clicks go to OnClickResultPage.
        /// </summary>
        [SerializeField]
        private BoxCollider _resultBoxcollider;
        
        [SerializeField]
        private UIButton _fasterButton;
        
        [SerializeField]
        private GameObject _resultStar;
        
        [SerializeField]
        private GameObject _blackCurtain;

        [SerializeField]
        private DamageInfo _playerDamageInfo;
        [SerializeField]
        private DamageInfo _enemyDamageInfo;

        [SerializeField]
        private GameObject _skillName;
        [SerializeField]
        private UILabel _skillNameLabel;

        /// <summary>
        /// Battle data for the current performance, set by SetInfo and read by most show methods.
        /// </summary>
        private BattlePerformInfo _performInfo;
        /// <summary>
        /// Result data set by DoShowResultPage and read only by the result-page coroutine and
        /// ShowResultRank.
        /// </summary>
        private BattleResultInfo _resultInfo;
        /// <summary>
        /// One UIPlayTween per TweenGroup, built in Init and cleared in UnInit. PlayTweenGroup
        /// needs it to be non-null.
        /// </summary>
        private Dictionary<TweenGroup, UIPlayTween> _uiPlayTween;

        /// <summary>
        /// Speed toggle state. ChangeSpeed flips it and Init resets it to false.
        /// </summary>
        private bool _isFaster = false;
        private bool _isInitDone = false;
        /// <summary>
        /// True from the start of ShowDialoguePage until the dialogue fade-out tween finishes.
        /// Exposed through IsShowingDialogue.
        /// </summary>
        private bool _isShowingDialogue = false;
        /// <summary>
        /// Stays false until the whole result sequence has run. Until then, clicks on the result
        /// page are ignored.
        /// </summary>
        private bool _isResultFinished = false;
        /// <summary>
        /// Guard that makes repeat calls to ShowDamagePage do nothing until Reset clears it.
        /// </summary>
        private bool _isShowingDamage = false;
        /// <summary>
        /// Guard that makes repeat calls to ShowDamageShining do nothing until Reset clears it.
        /// </summary>
        private bool _isDamageShining = false;

        #endregion

        #region designtable

        private AssistDialogueDesignTable _assistDialogueTbl;
        private CharacterDesignTable _characterTbl;
        private DialogueDesignTable _dialogueTbl;
        private EnemyDesignTable _enemyTbl;
        private ItemDesignTable _itemTbl;
        private SkillDesignTable _skillTbl;
        private ValueDesignTable _valueTbl;

        #endregion

        #region Panel Function

        /// <summary>
        /// Creates the dispatcher once per component lifetime, because Init does not recreate it.
        /// _isInitDone starts false so the first enable does the one-time setup.
        /// </summary>
        protected override void OnPanelAwake()
        {
            _isInitDone = false;

            Event = new EventDispatcher<PanelBattleEvent>();
        }

        protected override void OnPanelStart()
        {

        }

        protected override void OnPanelUpdate()
        {

        }

        /// <summary>
        /// Runs Init on every enable, so each showing of the panel starts from hidden widgets and
        /// cleared flags.
        /// </summary>
        protected override void OnPanelEnable()
        {
            Init();
        }

        protected override void OnPanelDisable()
        {

        }

        /// <summary>
        /// Skips teardown while the game is shutting down. Otherwise UnInit drops references and
        /// allows a later Init to set up again.
        /// </summary>
        protected override void OnPanelDestroy()
        {
            if (GameRuntime.IsShuttingDown)
                return;

            UnInit();
        }
        #endregion

        #region property

        /// <summary>
        /// Receives FASTER_ON_PRESS from the speed toggle and from ActiveFasterButton, and
        /// RESULT_ON_FINISHED from a click on the finished result page.
        /// </summary>
        public EventDispatcher<PanelBattleEvent> Event
        {
            get;
            private set;
        }
        
        public bool IsShowingDialogue
        {
            get { return _isShowingDialogue; }
        }
       
        #endregion

        #region public

        /// <summary>
        /// Stores references only. Any table may be null, because each lookup checks first, and
        /// some paths log an error when a table is missing.
        /// </summary>
        public void SetDesignTable(AssistDialogueDesignTable assistDialogueTbl, CharacterDesignTable characterTbl, DialogueDesignTable dialogueTbl, EnemyDesignTable enemyTbl, ItemDesignTable itemTbl, SkillDesignTable skillTbl, ValueDesignTable valueTbl)
        {
            _assistDialogueTbl = assistDialogueTbl;
            _characterTbl = characterTbl;
            _dialogueTbl = dialogueTbl;
            _enemyTbl = enemyTbl;
            _itemTbl = itemTbl;
            _skillTbl = skillTbl;
            _valueTbl = valueTbl;
        }

        /// <summary>
        /// Fills strategy, attack evaluation and knight icon widgets right away, so set the tables
        /// first. performInfo must not be null, because SetCharacterIcon reads it directly.
        /// </summary>
        public void SetInfo(BattlePerformInfo performInfo)
        {
            _performInfo = performInfo;

            SetStrategyInfo();
            SetCharacterIcon();
        }

        /// <summary>
        /// Coroutines run on this component, and Unity stops them when its GameObject is
        /// deactivated.
        /// </summary>
        public void DoShowDialoguePage()
        {
            StartCoroutine(ShowDialoguePage());
        }

        public void DoShowPlayerCutInPage()
        {
            StartCoroutine(ShowPlayerCutInPage());
        }

        public void DoShowEnemyCutInPage()
        {
            StartCoroutine(ShowEnemyCutInPage());
        }

        /// <summary>
        /// Runs once until Reset: later calls do nothing while _isShowingDamage is true.
        /// </summary>
        public void DoShowDamagePage()
        {
            ShowDamagePage();
        }

        public void DoShowDamageShining()
        {
            ShowDamageShining();
        }

        /// <summary>
        /// A null result is logged and ignored, so the result page stays hidden.
        /// </summary>
        public void DoShowResultPage(BattleResultInfo resultInfo)
        {
            if (resultInfo == null)
            {
                TitanUtil.Log.Error("Get null result info");
                return;
            }

            _resultInfo = resultInfo;

            StartCoroutine(ShowResultPage());
        }

        public void DoShowBlackCurtain()
        {
            ShowBlackCurtain();
        }

        /// <summary>
        /// Shows or hides the speed button and also tells listeners which speed now applies.
        /// </summary>
        public void ActiveFasterButton(bool active)
        {
            DoActiveFasterButton(active);
        }

        public void DoShowSkillname()
        {
            ShowSkillname();
        }
        #endregion

        #region private

        /// <summary>
        /// Flips the speed state, updates the button sprite and reports the new state to listeners.
        /// </summary>
        private void ChangeSpeed()
        {
            _isFaster = !_isFaster;
            RefreshFasterButtonIcon();

            Event.Dispatch(PanelBattleEventType.FASTER_ON_PRESS, new PanelBattleEvent(_isFaster));
        }

        /// <summary>
        /// All four button states get the same sprite, so the icon reflects only the toggle and not
        /// hover or press.
        /// </summary>
        private void RefreshFasterButtonIcon()
        {
            string name = _isFaster ? _FASTER_BUTTON_STOP : _FASTER_BUTTON_SKIP;
            _fasterButton.normalSprite = name;
            _fasterButton.hoverSprite = name;
            _fasterButton.pressedSprite = name;
            _fasterButton.disabledSprite = name;
        }

        private void DoActiveFasterButton(bool active)
        {
            _fasterButton.gameObject.SetActive(active);

            // 為確保新手保護期間播動畫時，點下主介面區域，一定會結束，這裡才送這個event給logic
            // （如此一來，保護中點下主介面，只會發生快放，不會變慢）
            bool isFaster = active ? _isFaster : false;
            // Hiding the button reports false but keeps _isFaster, so showing it again reports the
            // stored toggle state.
            Event.Dispatch(PanelBattleEventType.FASTER_ON_PRESS, new PanelBattleEvent(isFaster));
        }

        /// <summary>
        /// Waits the cut-in delay, then shows the player side. The advantage badge is shown only
        /// for a Win restraint.
        /// </summary>
        private IEnumerator ShowPlayerCutInPage()
        {
            yield return new WaitForSeconds(_CUTIN_DELAY);

            // The advantage badge appears only on the side that has the advantage. Win means the
            // player has it and Loss means the enemy has it.
            if (_performInfo.restraint == (int)BattleRestraint.Win)
            {
                _playerDamageInfo.StgAdvantage.gameObject.SetActive(true);
            }

            _playerDamageInfo.Bottom.SetActive(true);
            PlayTweenGroup(TweenGroup.PlayerInfo, true);
        }

        /// <summary>
        /// Mirror of the player cut-in. Here the badge is shown only when the restraint is Loss.
        /// </summary>
        private IEnumerator ShowEnemyCutInPage()
        {
            yield return new WaitForSeconds(_CUTIN_DELAY);

            if (_performInfo.restraint == (int)BattleRestraint.Loss)
            {
                _enemyDamageInfo.StgAdvantage.gameObject.SetActive(true);
            }

            _enemyDamageInfo.Bottom.SetActive(true);
            PlayTweenGroup(TweenGroup.EnemyInfo, true);
        }

        /// <summary>
        /// Fills the strategy label, attribute icon and attack evaluation label for both sides.
        /// attackEva is read as index 0 for the player and index 1 for the enemy, so it needs at
        /// least two entries.
        /// </summary>
        private void SetStrategyInfo()
        {
            if (_performInfo == null)
                return;

            int playerStg = _performInfo.playerStg;
            int enemyStg = _performInfo.enemyStg;

            // An unknown strategy gives id 0, which clears the label, and icon id 0, which leaves
            // the sprite unchanged.
            int playerStgSysMsgId = GetStrategyLabelID(playerStg);
            int enemyStgSysMsgId = GetStrategyLabelID(enemyStg);
            ChangeUILabelText(_playerDamageInfo.Strategy, playerStgSysMsgId, null);
            ChangeUILabelText(_enemyDamageInfo.Strategy, enemyStgSysMsgId, null);

            int playerAttrIconId = GetAttributeIconID(playerStg);
            int enemyAttrIconId = GetAttributeIconID(enemyStg);
            ChangeUISpriteAtlasAndIcon(_playerDamageInfo.AttrIcon, playerAttrIconId);
            ChangeUISpriteAtlasAndIcon(_enemyDamageInfo.AttrIcon, enemyAttrIconId);

            int playerAtkEva = _performInfo.attackEva[0];
            int enemyAtkEva = _performInfo.attackEva[1];

            int playerAtkEvaSysMsgId = GetAttackEvaLabelID(playerAtkEva);
            int enemyAtkEvaSysMsgId = GetAttackEvaLabelID(enemyAtkEva);
            ChangeUILabelText(_playerDamageInfo.AtkEva, playerAtkEvaSysMsgId, null);
            ChangeUILabelText(_enemyDamageInfo.AtkEva, enemyAtkEvaSysMsgId, null);
        }

        /// <summary>
        /// Sets each knight icon only when its table is set and contains the id. Otherwise the
        /// sprite keeps its current icon.
        /// </summary>
        private void SetCharacterIcon()
        {
            if (_characterTbl != null && _characterTbl.IsIDExist(_performInfo.player))
            {
                int playerKnightIconId = _characterTbl.GetDesignData(_performInfo.player).icon;

                ChangeUISpriteAtlasAndIcon(_playerDamageInfo.KnightIcon, playerKnightIconId);
            }

            if (_enemyTbl != null && _enemyTbl.IsIDExist(_performInfo.enemy))
            {
                int enemyKnightIconId = _enemyTbl.GetDesignData(_performInfo.enemy).icon;

                ChangeUISpriteAtlasAndIcon(_enemyDamageInfo.KnightIcon, enemyKnightIconId);
            }
        }

        /// <summary>
        /// For fall and head-shot results, the numbers are skipped and both info panels are played
        /// in reverse, then hidden in their finish callbacks. Other results show the advantage
        /// highlights, count both damages and play the swap tween.
        /// </summary>
        private void ShowDamagePage()
        {
            if (!_isShowingDamage)
            {
                _isShowingDamage = true;

                if (IsSmash(_performInfo.result))
                {
                    PlayTweenGroup(TweenGroup.PlayerInfo, false, () =>
                    {
                        _playerDamageInfo.Bottom.SetActive(false);
                    });
                    PlayTweenGroup(TweenGroup.EnemyInfo, false, () =>
                    {
                        _enemyDamageInfo.Bottom.SetActive(false);
                    });
                    return;
                }

                // Only one side can be highlighted. If restraint is neither Win nor Loss, neither
                // side gets the white overlays.
                bool playerRestraint = (_performInfo.restraint == (int)BattleRestraint.Win) ? true : false;
                bool enemyRestraint = (_performInfo.restraint == (int)BattleRestraint.Loss) ? true : false;

                _playerDamageInfo.KnightWhite.gameObject.SetActive(playerRestraint);
                _playerDamageInfo.AttrWhite.gameObject.SetActive(playerRestraint);
                _enemyDamageInfo.KnightWhite.gameObject.SetActive(enemyRestraint);
                _enemyDamageInfo.AttrWhite.gameObject.SetActive(enemyRestraint);

                // Both counters run as separate coroutines, so the player and enemy numbers count
                // at the same time.
                StartCoroutine(RollDamage(_playerDamageInfo.Damage, _performInfo.playerDamage, _performInfo.playerStg));
                StartCoroutine(RollDamage(_enemyDamageInfo.Damage, _performInfo.enemyDamage, _performInfo.enemyStg));

                PlayTweenGroup(TweenGroup.SwapInfo, true);
            }
        }

        /// <summary>
        /// Counts the label up through damageInfo, whose entries are running totals. For example,
        /// [100, 250] counts 0 to 100 over about 0.3 s, pauses 0.15 s, then counts 100 to 250. An
        /// empty list leaves the label unchanged.
        /// </summary>
        private IEnumerator RollDamage(UILabel uiLablel, List<int> damageInfo, int stg)
        {
            // The strategy picks the format message that the damage number is inserted into. An
            // unknown strategy leaves id 0, so each update clears the label instead.
            int sysMsgID = 0;
            switch ((BattleStrategy)stg)
            {
                case BattleStrategy.Attack:
                    sysMsgID = 445;
                    break;
                case BattleStrategy.Precision:
                    sysMsgID = 446;
                    break;
                case BattleStrategy.Dodge:
                    sysMsgID = 447;
                    break;
                default:
                    break;
            }

            for (int i = 0; i < damageInfo.Count; ++i)
            {
                // Each segment starts from the previous total, so the displayed value never jumps
                // back to zero between hits.
                int startDmg = i == 0 ? 0 : damageInfo[i - 1];
                int goalDmg = damageInfo[i];
                int diff = goalDmg - startDmg;

                float ratio = 0f;
                object[] objs = null;
                while (ratio < 1f)
                {
                    // The fraction of the segment done so far, truncated. Halfway through 100 to
                    // 250, the label shows 100 + (int)(150 * 0.5) = 175.
                    int performDmg = startDmg + (int)(diff * ratio);
                    objs = new object[] { performDmg.ToString() };
                    ChangeUILabelText(uiLablel, sysMsgID, objs);

                    // Progress uses scaled frame time, so a segment takes about 0.3 s of game time
                    // whatever the frame rate. The loop stops before showing ratio 1, which is why
                    // the goal is written after it.
                    ratio += Time.deltaTime / _DAMAGE_ROLLING;
                    yield return null;
                }

                // show goal damage
                objs = new object[] { goalDmg.ToString() };
                ChangeUILabelText(uiLablel, sysMsgID, objs);

                yield return new WaitForSeconds(_DAMAGE_DELAY);
            }
        }

        /// <summary>
        /// Runs once until Reset. It marks the winner by enabling its TweenColor and AtkEva label,
        /// while the loser's widgets stay idle.
        /// </summary>
        private void ShowDamageShining()
        {
            if (_isDamageShining)
                return;

            _isDamageShining = true;

            bool isPlayerWin = IsWin(_performInfo.result);
            _playerDamageInfo.Damage.GetComponent<TweenColor>().enabled = isPlayerWin;
            _enemyDamageInfo.Damage.GetComponent<TweenColor>().enabled = !isPlayerWin;
            // Both numbers start gray. Only the winner's enabled TweenColor changes its color
            // afterwards.
            _playerDamageInfo.Damage.color = Color.gray;
            _enemyDamageInfo.Damage.color = Color.gray;

            _playerDamageInfo.AtkEva.gameObject.SetActive(isPlayerWin);
            _enemyDamageInfo.AtkEva.gameObject.SetActive(!isPlayerWin);
            PlayTweenGroup(TweenGroup.AtkEva, true);
        }

        /// <summary>
        /// Shows the curtain and hides it again when its tween finishes. For results that are not
        /// fall or head-shot, it also plays the Leave group and runs Reset once that group
        /// finishes.
        /// </summary>
        private void ShowBlackCurtain()
        {
            _blackCurtain.SetActive(true);

            if (!IsSmash(_performInfo.result))
            {
                Action cb = () =>
                {
                    Reset();
                };
                PlayTweenGroup(TweenGroup.Leave, true, cb);
            }

            Action cb2 = () =>
            {
                _blackCurtain.SetActive(false);
            };
            PlayTweenGroup(TweenGroup.BlackCurtain, true, cb2);
        }

        /// <summary>
        /// Shows the fixed speaker's line and then the player knight's line, with the pause
        /// constants between them, then fades the page out. Missing table rows leave the icons or
        /// text unchanged.
        /// </summary>
        private IEnumerator ShowDialoguePage()
        {
            _dialoguePage.SetActive(true);
            _isShowingDialogue = true;

            if (_characterTbl != null)
            {
                CharacterDesignData alanData = _characterTbl.GetDesignData(_ALAN_ID);
                if (alanData != null)
                {
                    int alanIconID = _characterTbl.GetDesignData(_ALAN_ID).icon;
                    ChangeUISpriteAtlasAndIcon(_alanDialogueInfo.Icon, alanIconID);
                }

                CharacterDesignData playerData = _characterTbl.GetDesignData(_performInfo.player);
                if (playerData != null)
                {
                    int knightIconID = _characterTbl.GetDesignData(_performInfo.player).icon;
                    ChangeUISpriteAtlasAndIcon(_knightDialogueInfo.Icon, knightIconID);
                }
            }
            else
                TitanUtil.Log.Error("Character design table missing");

            // The ids stay 0 when the assist table is missing, so the later lookups use id 0.
            int alanDialogID = 0;
            int knightDialogID = 0;
            if (_assistDialogueTbl != null)
            {
                // Each speaker's line is looked up by that speaker's id together with the assist
                // value from the battle data.
                alanDialogID = _assistDialogueTbl.GetDialogueId(_ALAN_ID, _performInfo.assist);
                knightDialogID = _assistDialogueTbl.GetDialogueId(_performInfo.player, _performInfo.assist);
            }
            else
                TitanUtil.Log.Error("Assist dialogue design table missing");

            if (_dialogueTbl != null)
            {
                // alan
                DialogueDesignData alanDialogueData = _dialogueTbl.GetDesignData(alanDialogID);
                if (alanDialogueData != null)
                {
                    _alanDialogueInfo.Dialogue.text = _dialogueTbl.GetDesignData(alanDialogID).dialogue;
                }
                // The Dialogue group is played forward once for both lines. The knight text is
                // filled in later while the page is already showing.
                PlayTweenGroup(TweenGroup.Dialogue, true);
                yield return new WaitForSeconds(_DIALOGUE_ALAN);

                // knight
                DialogueDesignData knightDialogueData = _dialogueTbl.GetDesignData(knightDialogID);
                if (knightDialogueData != null)
                {
                    _knightDialogueInfo.Dialogue.text = _dialogueTbl.GetDesignData(knightDialogID).dialogue;
                }
                yield return new WaitForSeconds(_DIALOGUE_KNIGHT);

                Action cb = () =>
                {
                    _dialoguePage.SetActive(false);
                    _isShowingDialogue = false;
                };
                // Playing the group in reverse fades the page out. Only when that tween finishes
                // is the page hidden and IsShowingDialogue cleared.
                PlayTweenGroup(TweenGroup.Dialogue, false, cb);
            }
            else
                TitanUtil.Log.Error("Dialogue design table missing");
        }

        /// <summary>
        /// Skill ids of 1 or below, or a missing _performInfo, show nothing. An id absent from the
        /// table still plays the animation with the label's previous text.
        /// </summary>
        private void ShowSkillname()
        {
            int skillID = (_performInfo == null) ? 0 : _performInfo.skill;
            if (skillID <= 1)
                return;

            if (_skillTbl != null && _skillTbl.IsIDExist(skillID))
                _skillNameLabel.text = _skillTbl.GetDesignData(skillID).name;

            _skillName.SetActive(true);
            // Plays the default clip of the legacy Animation component on the skill name object.
            Animation anim = _skillName.animation;
            anim.Play();
        }

        /// <summary>
        /// Reveals the result page in order: enemy, win or loss, score or smash text, rank, items,
        /// money, then attributes. For a normal result with 2 items, money and 1 attribute, the
        /// waits add up to 0.9 + 1 + 1 + 0.5 + 0.25 + 0.25 + 0.25 = 4.15 s before clicks are
        /// accepted.
        /// </summary>
        private IEnumerator ShowResultPage()
        {
            _resultPage.SetActive(true);

            PlayTweenGroup(TweenGroup.ResultPage, true);
            yield return new WaitForSeconds(_DAMAGE_ROLLING);

            ShowResultEnemy(_resultInfo.enemy);
            yield return new WaitForSeconds(_DAMAGE_ROLLING);

            ShowResultWinOrLoss(_resultInfo.rank);
            yield return new WaitForSeconds(_DAMAGE_ROLLING);

            if (!IsSmash(_resultInfo.result))
            {
                // The score counts in its own coroutine, and this wait of the same length lets it
                // finish before the rank appears.
                StartCoroutine(ShowAndRollResultScore(_resultInfo.score, _SCORE_ROLLING));
                yield return new WaitForSeconds(_SCORE_ROLLING);
            }
            else
            {
                ShowResultSmash();
                yield return new WaitForSeconds(_DAMAGE_ROLLING);
            }

            ShowResultRank(_resultInfo.rank);
            yield return new WaitForSeconds(_SCORE_ROLLING);

            // show item
            int n = 0;
            while (n < _resultInfo.item.Count)
            {
                int itemID = _resultInfo.item[n].id;
                int itemAmount = _resultInfo.item[n].amount;

                // Items past the slot count are logged without a wait, so extra entries add no
                // delay.
                if (n >= _resultItem.Length)
                {
                    TitanUtil.Log.Warn("No enough slot for item: id = {0}, amount = {1}", itemID, itemAmount);
                }
                else
                {
                    SetRewardItemNameAndAmount(_resultItem[n], itemID, itemAmount);
                    yield return new WaitForSeconds(_REWARD_DELAY);
                }

                n++;
            }

            // show money
            if (_resultInfo.money > 0)
            {
                _resultMoneyIcon.gameObject.SetActive(true);
                _resultMoneyAmount.text = string.Format("x{0}", _resultInfo.money);
                yield return new WaitForSeconds(_REWARD_DELAY);
            }

            yield return new WaitForSeconds(_REWARD_DELAY);

            // show attr
            int m = 0;
            while (m < _resultInfo.attr.Count)
            {
                int attrID = _resultInfo.attr[m].id;
                int attrAmount = _resultInfo.attr[m].amount;

                if (m >= _resultAttr.Length)
                {
                    TitanUtil.Log.Warn("No enough attr slot: id = {0}, amount = {1}", attrID, attrAmount);
                }
                else
                {
                    SetRewardAttrNameAndAmount(_resultAttr[m], attrID, attrAmount);
                    yield return new WaitForSeconds(_REWARD_DELAY);
                }

                m++;
            }

            // From here on, a click on the result collider dispatches RESULT_ON_FINISHED.
            _isResultFinished = true;
        }

        /// <summary>
        /// The enemy name appears only when the enemy id exists in the table. An unknown id leaves
        /// the label hidden.
        /// </summary>
        private void ShowResultEnemy(int enemyID)
        {
            if (_enemyTbl != null)
            {
                if (_enemyTbl.GetDesignData(enemyID) != null)
                {
                    _resultEnemy.gameObject.SetActive(true);
                    _resultEnemy.text = _enemyTbl.GetDesignData(enemyID).name;
                }
            }
            else
                TitanUtil.Log.Error("Enemy design table missing");
        }

        /// <summary>
        /// Message ids for the two outcomes come straight from the rank.
        /// </summary>
        private void ShowResultWinOrLoss(int rank)
        {
            // Rank C counts as a loss. Every other rank shows the win text.
            int sysmsgId = (rank == (int)BattleRank.C) ? 413 : 412;
            ChangeUILabelText(_resultResult, sysmsgId, null);
            _resultResult.gameObject.SetActive(true);
        }

        /// <summary>
        /// Counts the score label up from 0 over rollingTime. With a score of 1000 and 1 s, the
        /// label shows 500 halfway through, and the exact 1000 is written after the loop. A
        /// rollingTime of 0 or less goes straight to the final value.
        /// </summary>
        private IEnumerator ShowAndRollResultScore(int score, float rollingTime)
        {
            _resultScore.gameObject.SetActive(true);

            // Id 0 makes ChangeUILabelText clear the label before the loop writes the numbers
            // directly.
            ChangeUILabelText(_resultScore, 0, null);

            float scoreRate = 0f;
            if (rollingTime > 0f)
            {
                while (scoreRate < 1f)
                {
                    _resultScore.text = string.Format("{0}", (int)(score * scoreRate));
                    scoreRate += Time.deltaTime / rollingTime;

                    yield return null;
                }
            }

            _resultScore.text = string.Format("{0}", score);
        }

        /// <summary>
        /// Used instead of the score count-up for fall and head-shot results.
        /// </summary>
        private void ShowResultSmash()
        {
            _resultScore.gameObject.SetActive(true);
            ChangeUILabelText(_resultScore, 414, null);
        }

        /// <summary>
        /// The icon comes from _resultInfo.rank and the star check from the rank argument, which
        /// ShowResultPage passes from the same field. Only SS adds the stars.
        /// </summary>
        private void ShowResultRank(int rank)
        {
            int iconID = GetRankIconID(_resultInfo.rank);
            ChangeUISpriteAtlasAndIcon(_resultRank, iconID);

            _resultRank.gameObject.SetActive(true);
            if (rank == (int)BattleRank.SS)
                ShowResultStars();

            PlayTweenGroup(TweenGroup.Rank, true);
        }

        /// <summary>
        /// Activates the star object and enables every UITweener under it, which starts their
        /// tweens.
        /// </summary>
        private void ShowResultStars()
        {
            _resultStar.gameObject.SetActive(true);
            UITweener[] uiTweeners = _resultStar.gameObject.GetComponentsInChildren<UITweener>();
            for (int i = 0; i < uiTweeners.Length; ++i)
            {
                uiTweeners[i].enabled = true;
            }
        }

        /// <summary>
        /// When the item id is missing from the table, the name label keeps its previous text,
        /// which ResetUILabelText set to empty.
        /// </summary>
        private void SetRewardItemNameAndAmount(RewardInfo rewardItem, int itemID, int amount)
        {
            if (_itemTbl != null && _itemTbl.IsIDExist(itemID))
            {
                rewardItem.Name.text = _itemTbl.GetDesignData(itemID).name;
            }

            rewardItem.Amount.text = String.Format(PanelBattle.SystemText.RewardItemAmount, amount);
        }

        /// <summary>
        /// Same as the item version, but uses the value table and the +{0} amount format.
        /// </summary>
        private void SetRewardAttrNameAndAmount(RewardInfo rewardAttr, int attrID, int amount)
        {
            if (_valueTbl != null && _valueTbl.IsIDExist(attrID))
            {
                rewardAttr.Name.text = _valueTbl.GetDesignData(attrID).name;
            }

            rewardAttr.Amount.text = String.Format(PanelBattle.SystemText.RewardAttrAmount, amount);
        }

        #region event callback

        private void OnClickFasterButton(GameObject go)
        {
            ChangeSpeed();
        }

        /// <summary>
        /// Clicks before the result sequence finishes are dropped, so the result cannot be
        /// dismissed half-shown.
        /// </summary>
        private void OnClickResultPage(GameObject go)
        {
            if (!_isResultFinished)
                return;

            Event.Dispatch(PanelBattleEventType.RESULT_ON_FINISHED, new PanelBattleEvent());
        }

        #endregion

        #region Runtime Logic

        #region Init

        /// <summary>
        /// One-time setup runs only while _isInitDone is false. Everything after the block runs on
        /// every enable to return the panel to its starting state.
        /// </summary>
        private void Init()
        {
            if (!_isInitDone)
            {
                // btn
                _fasterButton.gameObject.GetAddComponent<UIEventListener>().onClick += OnClickFasterButton;
                _resultBoxcollider.gameObject.GetAddComponent<UIEventListener>().onClick += OnClickResultPage;

                // Tweeners use scaled time, and those in a known group are disabled so they wait
                // for their group's UIPlayTween instead of playing on their own.
                UITweener[] uiTweeners = GetComponentsInChildren<UITweener>();
                for (int i = 0; i < uiTweeners.Length; ++i)
                {
                    uiTweeners[i].ignoreTimeScale = false;
                    if (Enum.IsDefined(typeof(TweenGroup), uiTweeners[i].tweenGroup))
                    {
                        uiTweeners[i].enabled = false;
                    }
                }

                _uiPlayTween = new Dictionary<TweenGroup, UIPlayTween>();
                foreach (TweenGroup tweenGroup in Enum.GetValues(typeof(TweenGroup)))
                {
                    // Every UIPlayTween is added to the panel's own GameObject. With
                    // includeChildren set, each one drives the child tweeners that carry its group
                    // number.
                    _uiPlayTween.Add(tweenGroup, gameObject.AddComponent<UIPlayTween>());
                }
                foreach (TweenGroup tweenGrp in _uiPlayTween.Keys)
                {
                    UIPlayTween tween = _uiPlayTween[tweenGrp];
                    tween.includeChildren = true;
                    tween.tweenGroup = (int)tweenGrp;
                    // resetOnPlay makes each play start the tweens from their beginning rather
                    // than from where they stopped.
                    tween.resetOnPlay = true;
                }

                _isInitDone = true;
            }

            // Flags are cleared on every enable, so a reused panel does not keep the speed toggle
            // or the result-finished state from the last battle.
            _isFaster = false;
            _isShowingDialogue = false;
            _isResultFinished = false;
            _isShowingDamage = false;
            _isDamageShining = false;

            ResetUILabelText();
            RefreshFasterButtonIcon();
            DisableObjects();
            Reset();
        }

        /// <summary>
        /// Clears the dialogue text and all reward slots and sets money to x0, so old values never
        /// show before new ones are written.
        /// </summary>
        private void ResetUILabelText()
        {
            // set dialogue info
            _alanDialogueInfo.Dialogue.text = string.Empty;
            _knightDialogueInfo.Dialogue.text = string.Empty;

            // set result info
            _resultMoneyAmount.text = string.Format("x{0}", 0);

            // result item
            for (int i = 0; i < _resultItem.Length; i++)
            {
                _resultItem[i].Name.text = string.Empty;
                _resultItem[i].Amount.text = string.Empty;
            }

            // result attribute
            for (int i = 0; i < _resultAttr.Length; i++)
            {
                _resultAttr[i].Name.text = string.Empty;
                _resultAttr[i].Amount.text = string.Empty;
            }
        }

        /// <summary>
        /// Hides every page and overlay. Each show method turns on only what it needs.
        /// </summary>
        private void DisableObjects()
        {
            _blackCurtain.SetActive(false);

            _dialoguePage.SetActive(false);

            _fasterButton.gameObject.SetActive(false);

            _resultPage.SetActive(false);
            _resultEnemy.gameObject.SetActive(false);
            _resultResult.gameObject.SetActive(false);
            _resultScore.gameObject.SetActive(false);
            _resultRank.gameObject.SetActive(false);
            _resultStar.gameObject.SetActive(false);
            _resultMoneyIcon.gameObject.SetActive(false);

            _playerDamageInfo.Bottom.SetActive(false);
            _enemyDamageInfo.Bottom.SetActive(false);

            _skillName.SetActive(false);
        }

        /// <summary>
        /// Clears the damage guards and puts both damage panels back in their starting pose. It
        /// runs from Init and after the Leave tween finishes.
        /// </summary>
        private void Reset()
        {
            _isShowingDamage = false;
            _isDamageShining = false;

            ResetDamagePage(_playerDamageInfo);
            ResetDamagePage(_enemyDamageInfo);
        }

        /// <summary>
        /// Moves each tweened widget back to its tween's from value, so the next forward play
        /// starts from the start pose. Widgets without the matching tween component are skipped.
        /// </summary>
        private void ResetDamagePage(DamageInfo damageInfo)
        {
            TweenPosition tweenPos = null;
            TweenScale tweenScale = null;
            TweenColor tweenColor = null;
            TweenAlpha tweenAlpha = null;

            tweenScale = damageInfo.Bottom.GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                damageInfo.Bottom.transform.localScale = tweenScale.from;
            }

            tweenPos = damageInfo.KnightIcon.GetComponent<TweenPosition>();
            if (tweenPos != null)
            {
                damageInfo.KnightIcon.transform.localPosition = tweenPos.from;
            }

            tweenScale = damageInfo.KnightIcon.GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                damageInfo.KnightIcon.transform.localScale = tweenScale.from;
            }

            tweenScale = damageInfo.AttrIcon.GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                damageInfo.AttrIcon.transform.localScale = tweenScale.from;
            }

            tweenScale = damageInfo.Strategy.GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                damageInfo.Strategy.transform.localScale = tweenScale.from;
            }

            tweenScale = damageInfo.Damage.GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                damageInfo.Damage.transform.localScale = tweenScale.from;
            }

            // The damage color tween is turned off and the color reset to black, undoing
            // ShowDamageShining's gray and the winner's color tween.
            tweenColor = damageInfo.Damage.GetComponent<TweenColor>();
            if (tweenColor != null)
            {
                tweenColor.enabled = false;
            }
            damageInfo.Damage.color = Color.black;

            tweenPos = damageInfo.AtkEva.GetComponent<TweenPosition>();
            if (tweenPos != null)
            {
                damageInfo.AtkEva.transform.localPosition = tweenPos.from;
            }
            damageInfo.AtkEva.gameObject.SetActive(false);

            tweenPos = damageInfo.StgAdvantage.GetComponent<TweenPosition>();
            if (tweenPos != null)
            {
                damageInfo.StgAdvantage.transform.localPosition = tweenPos.from;
            }

            tweenAlpha = damageInfo.StgAdvantage.GetComponent<TweenAlpha>();
            if (tweenAlpha != null)
            {
                damageInfo.StgAdvantage.alpha = tweenAlpha.from;
            }

            damageInfo.StgAdvantage.gameObject.SetActive(false);
            damageInfo.KnightWhite.gameObject.SetActive(false);
            damageInfo.AttrWhite.gameObject.SetActive(false);
            
            damageInfo.Bottom.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Drops references and clears the player map. The UIPlayTween components stay on the
        /// GameObject, and resetting _isInitDone lets a later Init build the map again.
        /// </summary>
        private void UnInit()
        {
            Event = null;

            _performInfo = null;
            _resultInfo = null;

            _assistDialogueTbl = null;
            _characterTbl = null;
            _dialogueTbl = null;
            _enemyTbl = null;
            _itemTbl = null;
            _valueTbl = null;

            if (_uiPlayTween != null)
            {
                _uiPlayTween.Clear();
                _uiPlayTween = null;
            }

            _isInitDone = false;
        }

        /// <summary>
        /// Needs Init to have built _uiPlayTween. The callback is wrapped so a null cb is allowed,
        /// and the true argument registers the wrapper as one-shot for this play only.
        /// </summary>
        private void PlayTweenGroup(TweenGroup group, bool forward, Action cb = null)
        {
            if (!_uiPlayTween.ContainsKey(group))
            {
                TitanUtil.Log.Warn("Unknown tween group to play {0}", group);
            }
            else
            {
                UIPlayTween playTween = _uiPlayTween[group];

                EventDelegate.Add(playTween.onFinished, delegate()
                {
                    if (cb != null)
                        cb();
                }, true);

                playTween.Play(forward);
            }
        }

        /// <summary>
        /// The normal, round, fall and head-shot win results count as a player win. Every other
        /// value counts as a loss, including values not listed here.
        /// </summary>
        private bool IsWin(int result)
        {
            if (result == (int)BattleResult.WinNormal ||
                result == (int)BattleResult.WinRound ||
                result == (int)BattleResult.WinFall ||
                result == (int)BattleResult.WinHeadShot)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fall and head-shot results, for either side, take the smash path. For example, WinFall
        /// is both a win and a smash.
        /// </summary>
        private bool IsSmash(int result)
        {
            if (result == (int)BattleResult.WinFall ||
                result == (int)BattleResult.WinHeadShot ||
                result == (int)BattleResult.LossFall ||
                result == (int)BattleResult.LossHeadShot)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// BattleRank.C maps to the C icon. Any other rank gives 0, which
        /// ChangeUISpriteAtlasAndIcon treats as "leave the sprite unchanged".
        /// </summary>
        private int GetRankIconID(int rank)
        {
            // Each of SS, S, A, B and C maps to its RankIcon value. Any other rank keeps 0, which
            // ChangeUISpriteAtlasAndIcon ignores.
            int iconID = 0;
            if (rank == (int)BattleRank.SS)
                iconID = (int)RankIcon.SS;
            else if (rank == (int)BattleRank.S)
                iconID = (int)RankIcon.S;
            else if (rank == (int)BattleRank.A)
                iconID = (int)RankIcon.A;
            else if (rank == (int)BattleRank.B)
                iconID = (int)RankIcon.B;
            else if (rank == (int)BattleRank.C)
                iconID = (int)RankIcon.C;

            return iconID;
        }

        /// <summary>
        /// An unknown strategy is logged and returns 0, which makes ChangeUILabelText clear the
        /// label.
        /// </summary>
        private int GetStrategyLabelID(int strategy)
        {
            int sysMsgID = 0;
            switch ((BattleStrategy)strategy)
            {
                case BattleStrategy.Attack:
                    sysMsgID = 432;
                    break;
                case BattleStrategy.Precision:
                    sysMsgID = 433;
                    break;
                case BattleStrategy.Dodge:
                    sysMsgID = 434;
                    break;
                default:
                    TitanUtil.Log.Error("Unknown strategy type {0}", strategy);
                    break;
            }

            return sysMsgID;
        }

        /// <summary>
        /// An unknown strategy is logged and returns 0, which leaves the sprite unchanged.
        /// </summary>
        private int GetAttributeIconID(int strategy)
        {
            int iconID = 0;
            switch ((BattleStrategy)strategy)
            {
                case BattleStrategy.Attack:
                    iconID = (int)AttributeIcon.Attack;
                    break;
                case BattleStrategy.Precision:
                    iconID = (int)AttributeIcon.Precision;
                    break;
                case BattleStrategy.Dodge:
                    iconID = (int)AttributeIcon.Dodge;
                    break;
                default:
                    TitanUtil.Log.Error("Unknown strategy type {0}", strategy);
                    break;
            }

            return iconID;
        }

        /// <summary>
        /// Maps each attack evaluation to its message id. An unknown value is logged and returns 0,
        /// so the label is cleared.
        /// </summary>
        private int GetAttackEvaLabelID(int attackEva)
        {
            int sysMsgID = 0;
            switch ((BattleAttackEva)attackEva)
            {
                case BattleAttackEva.Good:
                    sysMsgID = 443;
                    break;
                case BattleAttackEva.Excellent:
                    sysMsgID = 442;
                    break;
                case BattleAttackEva.Critical:
                    sysMsgID = 444;
                    break;
                default:
                    TitanUtil.Log.Error("Unknown attack evluation type {0}", attackEva);
                    break;
            }

            return sysMsgID;
        }


        /// <summary>
        /// Icon id 0 means no change. Any other id goes to an AssignAtlasCtrl obtained through
        /// GetAddComponent.
        /// </summary>
        private void ChangeUISpriteAtlasAndIcon(UISprite uiSprite, int iconID)
        {
            if (iconID == 0)
            {
                return;
            }

            AssignAtlasCtrl outputCtrl = uiSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
            if (outputCtrl != null)
                outputCtrl.SetIconAtlasById(iconID);
        }

        /// <summary>
        /// Id 0 clears the label. When no arguments are given, the label's current text becomes the
        /// single format argument for the new message.
        /// </summary>
        private void ChangeUILabelText(UILabel uiLabel, int sysMsgID, object[] sysMsgObjs)
        {
            UILabelString labelString = uiLabel.gameObject.GetAddComponent<UILabelString>();
            if (labelString == null)
            {
                TitanUtil.Log.Warn("Get null UILabelString compenent");
                return;
            }

            if (sysMsgID == 0)
            {
                labelString.ClearText();
                return;
            }

            if (sysMsgObjs == null)
                sysMsgObjs = new object[] { uiLabel.text };
            labelString.SetNewIdAndChangeText(sysMsgID, sysMsgObjs);
        }
        #endregion

        #endregion
    }
}
