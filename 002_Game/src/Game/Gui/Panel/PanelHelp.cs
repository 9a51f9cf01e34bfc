/*
 * Shows the assists held in the player's friend data in a pooled scroll grid, lets the player pick
 * one and confirm it through a notice dialog, and reports back-navigation and friend-info requests
 * to listeners through Event. On enable it plays the enter tween and locks input, and it requests
 * a fresh assist list in a coroutine when the PlayerFriend flag asks for one. When the enter tween
 * finishes, input unlocks and _startTweenFinish is set; both click handlers check that flag.
 * SetAssistList fills the pooled items from AssistListIds and AssistList, and GridDragChange
 * refills items as the grid scrolls. Picking an item opens the confirm dialog, guarded by
 * _showMenu, and Confirm sends the set-assist request and stores the choice on PlayerFriend.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Friend;
using Game.Play.Friend;
using UnityEngine;

namespace Game.Gui.Panel
{
    /// <summary>
    /// 捕手一覽Panel.
    /// </summary>
    public class PanelHelp: PanelBase
    {
        /// <summary>
        /// Wired to Back in OnPanelStart, so pressing it plays the exit tween rather than closing
        /// the panel at once.
        /// </summary>
        [SerializeField] private UIButton backButton;
        [SerializeField] private UICustomScrollView _scrollView;
        [SerializeField] private UICustomGrid _grid;

        private Play.Player _player;
        private SceneGlobal _sceneGlobal;

        /// <summary>
        /// Design tables cached by InitInstance and read by the fill helpers to turn ids into names
        /// and icons.
        /// </summary>
        private CharacterDesignTable _charTable;
        private ItemDesignTable _itemTable;
        private ScheduleDesignTable _scheduleTable;
        private ItemBattleAidDesignTable _itemBattleAidDesignTable;
        private SpecialBonusDesignTable _spBonusTable;

        /// <summary>
        /// Keyed by UIPlayTween.tweenGroup and filled by InitUiTweens. Groups tweenPlayEnter and
        /// tweenPlayExit must both be present, because they are read with the indexer.
        /// </summary>
        private Dictionary<int, UIPlayTween> _uiTweens = null;
        /// <summary>
        /// Grid children collected once in InitScrollView. Their count caps how many rows
        /// SetAssistList activates, and GridDragChange reuses them for other indices.
        /// </summary>
        private UICustomScrollViewItem[] _scrollViewItems = null;
        /// <summary>
        /// True while the confirm dialog opened by OpenMsgMenu is pending. It blocks a second
        /// dialog, lets Confirm act, and is what IsShowMsg reports.
        /// </summary>
        private bool _showMenu;

        /// <summary>
        /// The assist picked in OpenMsgMenu, kept until Confirm sends its acc.
        /// </summary>
        private AssistStruct _nowAssist;
        /// <summary>
        /// Cleared on every enable and set only by EnterOnFinished. Item and friend-info clicks are
        /// ignored while it is false.
        /// </summary>
        private bool _startTweenFinish;

        /// <summary>
        /// Group numbers used as keys into _uiTweens for the enter and exit tweens.
        /// </summary>
        private readonly int tweenPlayEnter = 1;
        private readonly int tweenPlayExit = 2;

        /// <summary>
        /// Item design id used in place of an assist's battle_aid of 0, in both the icon lookup and
        /// the skill-name lookup.
        /// </summary>
        private readonly int defaultSkill = 10702;

        /// <summary>
        /// The event.
        /// </summary>
        public EventDispatcher<PanelHelpEvent> Event
        {
            get;
            private set;
        }

        /// <summary>
        /// Init this instance.
        /// </summary>
        protected override void OnPanelAwake()
        {
            this.Event = new EventDispatcher<PanelHelpEvent>();
            // Caches the player, design tables and scene singleton that every later fill step and
            // click handler reads.
            InitInstance();
            InitScrollView();
            InitUiTweens();
            _showMenu = false;
            _startTweenFinish = false;
        }

        protected override void OnPanelStart()
        {
            EventDelegate.Add(this.backButton.onClick, Back);
        }
        /// <summary>
        /// Update this instance.
        /// </summary>
        protected override void OnPanelUpdate()
        {
            
        }

        protected override void OnPanelEnable()
        {
            // The lookup needs the key to be present. The Unity object test then skips a destroyed
            // tween component.
            if (_uiTweens[tweenPlayEnter])
            {
                _uiTweens[tweenPlayEnter].Play(true);
            }
            // Input stays locked until EnterOnFinished unlocks it, so nothing responds during the
            // enter animation.
            SingletonBase<SceneGlobal>.Instance.InputKey.Lock = true;
            _showMenu = false;
            _startTweenFinish = false;
            // The list is requested only when PlayerFriend.EnablePanelHelp is set. The flag is
            // cleared at once, so later enables reuse the held list until something sets it again.
            // The coroutine only waits and handles a timeout; it does not call SetAssistList.
            if (_player.PlayerFriend.EnablePanelHelp)
            {
                var req = _player.PlayerFriend.SendGetAssistListReq();
                StartCoroutine(WaitFriendRpcReq(req));
                _player.PlayerFriend.EnablePanelHelp = false;
            }
        }

        protected override void OnPanelDisable()
        {
            
        }

        /// <summary>
        /// Drops cached references so the destroyed panel holds no player or tables.
        /// </summary>
        protected override void OnPanelDestroy()
        {
            _player = null;
            _charTable = null;
            _itemTable = null;
            _scheduleTable = null;
            _itemBattleAidDesignTable = null;
            _spBonusTable = null;
        }

        private void InitInstance()
        {
            _player = SingletonBase<Play.Player>.Instance;
            _charTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
            _itemTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            _scheduleTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<ScheduleDesignTable>();
            _itemBattleAidDesignTable =
                SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<ItemBattleAidDesignTable>();
            _spBonusTable =
                SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<SpecialBonusDesignTable>();
            _sceneGlobal = SingletonBase<SceneGlobal>.Instance;
        }

        /// <summary>
        /// Items start hidden, and SetAssistList later activates only as many as there are assists.
        /// </summary>
        private void InitScrollView()
        {
            // The grid calls this with an index and a reused item. It returns false for an index
            // outside the assist list.
            _grid.onDragChangeItem = GridDragChange;
            _scrollViewItems = _grid.gameObject.GetComponentsInChildren<UICustomScrollViewItem>();
            for (int i = 0; i < _scrollViewItems.Length; i++)
            {
                _scrollViewItems[i].gameObject.SetActive(false);
            }
        }

        private void InitUiTweens()
        {
            _uiTweens = new Dictionary<int, UIPlayTween>();

            foreach (UIPlayTween tween in gameObject.GetComponentsInChildren<UIPlayTween>())
            {
                // Only the first tween of each group is kept. Later duplicates are logged and left
                // unconfigured.
                if (_uiTweens.ContainsKey(tween.tweenGroup))
                {
                    TitanUtil.Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", tween.tweenGroup);
                    continue;
                }
                else
                {
                    tween.resetOnPlay = true;
                    tween.resetIfDisabled = true;
                    _uiTweens[tween.tweenGroup] = tween;
                }
            }

            // Throws KeyNotFoundException if either group was not found among the children.
            EventDelegate.Add(this._uiTweens[this.tweenPlayEnter].onFinished, EnterOnFinished);
            EventDelegate.Add(this._uiTweens[this.tweenPlayExit].onFinished, BackOnFinished);
        }

        /// <summary>
        /// Plays the exit tween and locks input. BackOnFinished then dispatches event 1, so
        /// listeners hear of the close only after the animation ends.
        /// </summary>
        public void Back()
        {
            if (_uiTweens[tweenPlayExit])
            {
                _uiTweens[tweenPlayExit].Play(true);
            }
            SingletonBase<SceneGlobal>.Instance.InputKey.Lock = true;
        }

        private void EnterOnFinished()
        {
            // During a tutorial, the friend-select step begins once the list is on screen.
            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(Scene.SubScene.TutorialStep.SelectFriend);
            }
            if (SingletonBase<SceneGlobal>.Instance.InputKey.Lock)
            {
                SingletonBase<SceneGlobal>.Instance.InputKey.Lock = false;
            }
            // From here on, item and friend-info clicks are accepted.
            _startTweenFinish = true;
        }

        /// <summary>
        /// Event 1 carries no payload.
        /// </summary>
        private void BackOnFinished()
        {
            Event.Dispatch(1, new PanelHelpEvent());
        }

        /// <summary>
        /// Example: with 3 assists, indices 0 to 2 fill the item and return true. Index 3 or -1
        /// returns false and leaves the item as it was.
        /// </summary>
        private bool GridDragChange(int idx, UICustomScrollViewItem item)
        {
            int listLength = _player.PlayerFriend.AssistList.Count;
            if (idx < 0 || idx >= listLength)
            {
                return false;
            }
            SetAssistListGrid(idx, item);
            return true;
        }

        /// <summary>
        /// Sets the assist list.
        /// </summary>
        public void SetAssistList()
        {
            // Fills items by position. With 5 pooled items and 3 assists, items 0 to 2 show
            // assists 0 to 2 and items 3 and 4 are hidden. Assists beyond the pool size are
            // reached only through GridDragChange.
            int assistListLen = _player.PlayerFriend.AssistList.Count;

            for (int i = 0; i < _scrollViewItems.Length; i++)
            {
                GameObject go = _scrollViewItems[i].gameObject;
                if (i >= assistListLen)
                {
                    go.SetActive(false);
                }
                else
                {
                    go.SetActive(true);
                    SetAssistData(i, go);
                }
            }
            // Layout is recomputed after the activation changes, and the scroll view returns to
            // its start position.
            _grid.Reposition();
            _scrollView.ResetPosition();
        }

        private void SetAssistListGrid(int idx, UICustomScrollViewItem item)
        {
            SetAssistData(idx, item.gameObject);
        }

        private void SetAssistData(int idx, GameObject go)
        {
            AssistData data = go.GetComponent<AssistData>();
            // AssistListIds gives the display order, and each key is looked up in the AssistList
            // dictionary. Both must hold the same keys, and idx must be below AssistListIds.Count.
            string key = _player.PlayerFriend.AssistListIds[idx];

            AssistStruct assist = _player.PlayerFriend.AssistList[key];
            // The click handlers read the assist back from this field.
            data._assist = assist; // 保存原始數據
            data.friendName.text = assist.name;
            data.lv.text = "Lv. " + assist.lv.ToString();
            data.battleSkillName.text = GetBattleSkillText(assist.battle_aid);
            // A friendship point count of zero hides its badge entirely instead of showing 0.
            if (assist.friendship_point == 0)
            {
                data.friendshipPointObj.SetActive(false);
            }
            else
            {
                data.friendshipPointObj.SetActive(true);
                data.friendshipPoint.text = assist.friendship_point.ToString();
            }

            SetIconData(data.character, assist.character);

            SetBattleAidIconData(data.battleAId, assist.battle_aid);

            SetBuffer(data, assist);

            // Assigning onClick, rather than adding to it, keeps a single handler when the same
            // pooled item is filled again.
            UJUIEventListener itemListener = go.GetAddComponent<UJUIEventListener>();
            itemListener.onClick = ItemOnClick;
            // NPC assists, and any assist shown during a tutorial, get no friend-info button.
            if (assist.npc || _sceneGlobal.IsInTutorial())
            {
                data.friendInfo.gameObject.SetActive(false);
            }
            else
            {
                data.friendInfo.gameObject.SetActive(true);
                data.friendInfo.gameObject.GetAddComponent<UIEventListener>().onClick = FriendInfoOnClick;
            }
        }

        /// <summary>
        /// Looks up the special-bonus row by the assist's design_id; a row must exist, since its
        /// fields are read directly. Each of the four bonus ids that is nonzero is named through
        /// the schedule table and shown. A zero id hides that label's parent object.
        /// </summary>
        private void SetBuffer(AssistData assistData, AssistStruct assist)
        {
            int scheduleId = assist.design_id;
            SpecialBonusDesignData data = _spBonusTable.GetDesignData(scheduleId);
            if (data.friendBonus1 != 0)
            {
                assistData.lbBuff1.text = GetInfoText(data.friendBonus1);
                assistData.lbBuff1.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                assistData.lbBuff1.transform.parent.gameObject.SetActive(false);
            }
            if (data.friendBonus2 != 0)
            {
                assistData.lbBuff2.text = GetInfoText(data.friendBonus2);
                assistData.lbBuff2.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                assistData.lbBuff2.transform.parent.gameObject.SetActive(false);
            }
            if (data.friendBonus3 != 0)
            {
                assistData.lbBuff3.text = GetInfoText(data.friendBonus3);
                assistData.lbBuff3.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                assistData.lbBuff3.transform.parent.gameObject.SetActive(false);
            }
            if (data.friendBonus4 != 0)
            {
                assistData.lbBuff4.text = GetInfoText(data.friendBonus4);
                assistData.lbBuff4.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                assistData.lbBuff4.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// An unknown character id returns early and leaves the sprite as it was, which on a reused
        /// item is the previous assist's icon.
        /// </summary>
        private void SetIconData(UISprite data, int character)
        {
            var charData = this._charTable.GetDesignData(character); // 捕手設計
            if (charData == null)
            {
                return;
            }
            var iconId = charData.icon; // 捕手設計->圖標

            AssignAtlasCtrl iconAtlasCtrl = data.gameObject.GetAddComponent<AssignAtlasCtrl>();
            iconAtlasCtrl.SetIconAtlasById(iconId);
        }

        /// <summary>
        /// An aid of 0 falls back to defaultSkill. An unknown id returns before setting an icon,
        /// although AssignAtlasCtrl has already been attached.
        /// </summary>
        private void SetBattleAidIconData(UISprite data, int aid)
        {
            AssignAtlasCtrl iconAtlasCtrl = data.gameObject.GetAddComponent<AssignAtlasCtrl>();
            if (aid == 0)
            {
                aid = defaultSkill;
            }
            var itemData = _itemTable.GetDesignData(aid); // 道具設計
            if (itemData == null)
            {
                return;
            }
            var iconId = itemData.icon; // 道具設計->圖標
            iconAtlasCtrl.SetIconAtlasById(iconId);
        }

        /// <summary>
        /// Two-step lookup: first the item row by id, with 0 becoming defaultSkill, then that row's
        /// foreignId in the battle-aid table for the name. A missing row, a foreignId of 0 or a
        /// null name each yield an empty string.
        /// </summary>
        private string GetBattleSkillText(int id)
        {
            if (id == 0)
            {
                id = defaultSkill;
            }
            var itemData = _itemTable.GetDesignData(id); // 道具設計
            if (itemData == null)
            {
                return string.Empty;
            }
            int foreignId = itemData.foreignId;
            if (foreignId == 0)
            {
                return string.Empty;
            }
            var itemBasData = _itemBattleAidDesignTable.GetDesignData(foreignId);
            if (itemBasData == null)
            {
                return string.Empty;
            }
            if (itemBasData.name == null)
            {
                return string.Empty;
            }
            return itemBasData.name;
        }

        /// <summary>
        /// Names a bonus id from the schedule table. A missing row or a null name yields an empty
        /// string.
        /// </summary>
        private string GetInfoText(int id)
        {
            var data = _scheduleTable.GetDesignData(id);
            if (data == null)
            {
                return string.Empty;
            }
            if (data.name == null)
            {
                return string.Empty;
            }
            return data.name;
        }

        /// <summary>
        /// Ignored until the enter tween finishes. The assist is read from the AssistData that
        /// SetAssistData filled.
        /// </summary>
        private void ItemOnClick(GameObject item)
        {
            if (!_startTweenFinish)
            {
                return;
            }
            AssistData data = item.GetComponent<AssistData>();
            AssistStruct assist = data._assist;
            if (assist == null)
            {
                TitanUtil.Log.Error("no assist info!");
                return;
            }
            OpenMsgMenu(assist);
        }

        /// <summary>
        /// The click lands on the friendInfo child, so AssistData is read from its parent. Only
        /// account, name, character, clothes and level go into the payload sent as event 2.
        /// </summary>
        private void FriendInfoOnClick(GameObject item)
        {
            if (!_startTweenFinish)
            {
                return;
            }
            AssistStruct assist = item.transform.parent.GetComponent<AssistData>()._assist;
            FriendInfoData friendInfoData = new FriendInfoData();
            friendInfoData.acc = assist.acc;
            friendInfoData.name = assist.name;
            friendInfoData.character = assist.character;
            friendInfoData.clothesId = assist.clothes;
            friendInfoData.lv = assist.lv;
            Event.Dispatch(2, new PanelHelpEvent(friendInfoData));
        }

        /// <summary>
        /// 開啟訊息視窗.
        /// </summary>
        /// <param name='assist'>
        /// Assist.
        /// </param>
        private void OpenMsgMenu(AssistStruct assist)
        {
            // Returns when the scene global is missing or destroyed, which the Unity object test
            // covers.
            if (!_sceneGlobal)
            {
                return;
            }
            // Only one confirm dialog can be pending at a time.
            if (_showMenu)
            {
                return;
            }
            // Confirm and Cancel are passed as the dialog's two button callbacks.
            _sceneGlobal.ShowNoticeMsg(SysMsgID.AssistConfirm, Confirm, Cancel);
            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.CloseTutorial();
                SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(Scene.SubScene.TutorialStep.AfterSelectFriend);
            }
            _nowAssist = assist;
            _showMenu = true;
        }

        /// <summary>
        /// 訊息視窗 確定按鈕事件.
        /// </summary>
        private void Confirm()
        {
            // A Confirm with no pending dialog does nothing.
            if (!_showMenu)
            {
                return;
            }
            CloseMsgMenu();
            
            // Sends the stored assist's account. NowAssist is set at once, without waiting for the
            // reply, and the coroutine reacts only to a timeout.
            FriendRpcReq req = _player.PlayerFriend.SendSetAssistReq(_nowAssist.acc);
            StartCoroutine(this.WaitFriendRpcReq(req));
            _player.PlayerFriend.NowAssist = _nowAssist;

            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.CloseTutorial();
            }
        }

        /// <summary>
        /// 訊息視窗 取消按鈕事件.
        /// </summary>
        private void Cancel()
        {
            // Clears _showMenu, so another item can open the dialog again.
            CloseMsgMenu();
            _showMenu = false;
        }

        /// <summary>
        /// 訊息視窗 關閉.
        /// </summary>
        public void CloseMsgMenu()
        {
            // Calls SetColliderEnable(false) on the scene global when it exists.
            if (_sceneGlobal)
            {
                _sceneGlobal.SetColliderEnable(false);
            }
        }

        /// <summary>
        /// 顯示錯誤代碼並返回.
        /// </summary>
        /// <param name="errno">Errno.</param>
        public void ShowErrorMsg(FriendErrno errno)
        {
            // Only AddFriendshipPointError shows a message. Cancel is its callback, so closing it
            // clears _showMenu. Other codes are ignored.
            switch (errno)
            {
                case FriendErrno.AddFriendshipPointError:
                    _sceneGlobal.ShowErrorMsg(SysMsgID.AssistAddFriendshopPointError, Cancel);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 是否有顯示訊息,如協助需要設定或錯誤代碼等.or有按鈕可作動.
        /// </summary>
        /// <returns><c>true</c>, if show msg was ined, <c>false</c> otherwise.</returns>
        public bool IsShowMsg()
        {
            if (_showMenu)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null request ends at once. Otherwise it yields every frame until IsDone, and on a
        /// timeout shows the timeout message and returns to init. Success needs no handling here.
        /// </summary>
        private IEnumerator WaitFriendRpcReq(FriendRpcReq req)
        {
            if (req == null)
            {
                yield break;
            }
            while (!req.IsDone)
            {
                yield return null;
            }
            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }
    }

    /// <summary>
    /// Panel help event.
    /// </summary>
    public sealed class PanelHelpEvent : EventBase
    {
        /// <summary>
        /// Optional payload. The empty constructor leaves it null, as for event 1, while event 2
        /// carries a FriendInfoData.
        /// </summary>
        private object _value;

        /// <summary>
        /// Initializes an empty instance of the <see cref="Game.Gui.Panel.PanelHelpEvent"/> class.
        /// </summary>
        public PanelHelpEvent()
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="Game.Gui.Panel.PanelHelpEvent"/> class.
        /// </summary>
        /// <param name="value">設定Panel Help發送的值,如data.</param>
        public PanelHelpEvent(object value)
        {
            _value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value
        {
            get
            {
                return _value;
            }
        }
    }
}
