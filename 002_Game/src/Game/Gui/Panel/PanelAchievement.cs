/*
 * Runs an achievement browser: the caller passes in a list of top-level achievements, and they
 * fill a fixed pool of parent rows. Clicking a parent that has children collapses the parent list
 * to that one row and fills a second pool of child rows. SetAchvData writes one row and is reused
 * by the initial fill, Refresh, drag recycling and expand/collapse. User actions go back to the
 * caller through the Event dispatcher as numeric codes: 1 after the fly-out finishes, 2 knight
 * chosen, 3 group changed, 4 claim one reward, 5 claim all. Init runs on the first enable and
 * captures the row pools and scroll positions, so the public list methods rely on it having run.
 */
using System;
using System.Collections.Generic;
using Game.Achv;
using Game.Conf;
using Game.Const;
using Game.Core.Common;
using Game.Core.Conf;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Component;
using Game.Play;
using Game.Play.Achievement;
using TitanUtil;
using UnityEngine;

namespace Game.Gui.Panel {

/// <summary>
/// Payload for this panel's dispatched events: the value is a knight ID, a GroupTypes value or an
/// achievement ID, depending on the code, and is null for codes 1 and 5.
/// </summary>
public sealed class PanelAchievementEvent : EventBase {

    object _value;

    public PanelAchievementEvent() {

    }

    public PanelAchievementEvent(object value) {

        _value = value;
    }

    public object Value {
        get {
            return _value;
        }
    }
}

public class PanelAchievement : PanelBase {

    /// <summary>
    /// Init casts each UIPlayTween's integer tweenGroup to this enum, so these numbers must match
    /// the groups set on the components.
    /// </summary>
    private enum TweenGroup {
        FlyIn = 1,
        FlyOut = 2,
    }

    [Serializable]
    public class KnightBtnInfo
    {
        /// <summary>
        /// Sent with event code 2 when this entry's collider is clicked, and KnightName's text is
        /// copied into the selected-knight label.
        /// </summary>
        public int KnightID;
        public UILabel KnightName;
        public BoxCollider BtnCollider;
    }

    public Game.Core.Event.EventDispatcher<PanelAchievementEvent> Event { get; private set; }
    public bool IsTweenGroupPlaying { get { return _isTweenGroupPlaying; } }

    [SerializeField]
    private UIButton _homeButton;
    [SerializeField]
    private UIButton _storyButton;
    [SerializeField]
    private UIButton _greatButton;
    [SerializeField]
    private UIButton _commonButton;
    [SerializeField]
    private UIButton _battleButton;
    [SerializeField]
    private UIButton _knightPageButton;
    [SerializeField]
    private UIButton _rewardItemAllButton;
    /// <summary>
    /// Init gives a click listener only to entries whose BtnCollider is set, and OnKnightSelected
    /// walks every entry.
    /// </summary>
    [SerializeField]
    private KnightBtnInfo[] _knightBtn = new KnightBtnInfo[11];

    [SerializeField]
    private UILabel _point;
    [SerializeField]
    private GameObject _knightPage;
    [SerializeField]
    private UILabel _selectedKnightName;

    [SerializeField]
    private UIPanel _parentUIPanel;
    [SerializeField]
    private UICustomScrollView _parentScrollView;
    [SerializeField]
    private UICustomGrid _parentGrid;
    [SerializeField]
    private UIPanel _childrenUIPanel;
    [SerializeField]
    private UICustomScrollView _childrenScrollView;
    [SerializeField]
    private UICustomGrid _childrenGrid;
    [SerializeField]
    private UICustomScrollView _knightScrollView;
    [SerializeField]
    private UICustomGrid _knightGrid;

    /// <summary>
    /// Filled once in Init from the UIPlayTween components on this object, keyed by their
    /// tweenGroup; two components with the same group number make Add throw.
    /// </summary>
    private Dictionary<TweenGroup, UIPlayTween> _uiPlayTweens;

    private List<Achievement> _parentAchvs;
    private List<Achievement> _childrenAchvs;
    /// <summary>
    /// Fixed row pools captured in Init. Each row's Index is the data index the grid assigned to
    /// it, so after drag recycling it can differ from the row's position in the array.
    /// </summary>
    private UICustomScrollViewItem[] _parentScrollViewItem;
    private UICustomScrollViewItem[] _childrenScrollViewItem;

    /// <summary>
    /// Scroll position and clip offset recorded in Init; every rebuild of the matching list snaps
    /// back to them.
    /// </summary>
    private Vector3 _parentScrollViewPos;
    private Vector2 _parentUIPanelOffset;
    private Vector3 _childrenScrollViewPos;
    private Vector2 _childrenUIPanelOffset;
    /// <summary>
    /// Parent scroll state saved when a parent is expanded, so collapsing returns the view to where
    /// the user had scrolled.
    /// </summary>
    private Vector3 _tempScrollViewPos;
    private Vector2 _tempUIPanelOffset;

    private bool _isInitDone;
    /// <summary>
    /// True while one parent is expanded. It decides whether top-level rows show plus or minus, and
    /// it limits parent drag recycling to one item.
    /// </summary>
    private bool _isParentOpening;
    private bool _isKnightPageOpening;
    /// <summary>
    /// Set when a tween group starts and cleared in its finish handler; the home button is ignored
    /// while it is true.
    /// </summary>
    private bool _isTweenGroupPlaying;

    private CharacterDesignTable _characterTbl;
    private ItemDesignTable _itemTbl;
    private SystemCostDesignTable _syscostTbl;

    /// <summary>
    /// The dispatcher is created in Awake so subscribers can attach before the first enable, and
    /// clearing the flag lets that enable run Init.
    /// </summary>
    protected override void OnPanelAwake() {

        _isInitDone = false;

        Event = new EventDispatcher<PanelAchievementEvent>();
    }

    protected override void OnPanelStart() {

    }

    protected override void OnPanelUpdate() {

    }

    /// <summary>
    /// Init does its work only once, but the fly-in tween plays on every enable.
    /// </summary>
    protected override void OnPanelEnable() {

        Init();
        
        ActivePanelAchievement(true);
    }

    protected override void OnPanelDisable() {

    }

    protected override void OnPanelDestroy() {

        if (GameRuntime.IsShuttingDown) {
            return;
        }

        UnInit();
    }

    /// <summary>
    /// These tables are used only to look up names for reward text; a null table leaves the name
    /// null.
    /// </summary>
    public void SetDesignTables(CharacterDesignTable characterTbl, ItemDesignTable itemTbl, SystemCostDesignTable sysTbl) {

        _characterTbl = characterTbl;
        _itemTbl = itemTbl;
        _syscostTbl = sysTbl;
    }

    public void SetPoint(int point) {

        _point.text = string.Format("{0}", point);
    }

    /// <summary>
    /// Resets to the collapsed state: the parent list is refilled, every child row is hidden, and
    /// the claim-all button is re-evaluated.
    /// </summary>
    public void DoSetAndShowParentList(List<Achievement> parentAchvs) {

        SetAndShowParentList(parentAchvs);
        SetAndShowChildrenList(null);
        SetReceiveAllButton();
    }

    /// <summary>
    /// Rewrites the visible rows in place without moving the scroll position, then re-evaluates the
    /// claim-all button.
    /// </summary>
    public void Refresh() {

        RefreshDisplay();
        SetReceiveAllButton();
    }

    /// <summary>
    /// Row i shows achievement i, and rows past the data are hidden; for example, 3 achievements in
    /// an 8-row pool show rows 0–2 and hide rows 3–7.
    /// </summary>
    private void SetAndShowParentList(List<Achievement> parentAchvs) {

        _parentAchvs = parentAchvs;
        // Cleared before any row is written so that every top-level row with children draws its
        // plus icon.
        _isParentOpening = false;

        for (int i = 0; i < _parentScrollViewItem.Length; i++) {

            // Together these tests amount to i >= Count, or no data at all.
            if (_parentAchvs == null || _parentAchvs.Count == 0 || _parentAchvs.Count - 1 < i) {
                _parentScrollViewItem[i].gameObject.SetActive(false);

            } else {
                SetAchvData(_parentAchvs[i], _parentScrollViewItem[i].GetComponent<AchvData>());
                _parentScrollViewItem[i].gameObject.SetActive(true);

            }
        }

        // The scroll state goes back to its Init-time rest position before the grid repositions;
        // with an empty list only that restore happens.
        _parentUIPanel.clipOffset = _parentUIPanelOffset;
        _parentScrollView.transform.localPosition = _parentScrollViewPos;

        if (_parentAchvs != null && _parentAchvs.Count != 0) {

            _parentGrid.Reposition();
            _parentScrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Passing null hides every child row and restores the child scroll view to its rest position.
    /// </summary>
    private void SetAndShowChildrenList(List<Achievement> childrenAchvs) {

        _childrenAchvs = childrenAchvs;

        for (int i = 0; i < _childrenScrollViewItem.Length; i++) {
            
            if (_childrenAchvs == null || _childrenAchvs.Count == 0 || _childrenAchvs.Count - 1 < i) {
                _childrenScrollViewItem[i].gameObject.SetActive(false);

            } else {
                SetAchvData(_childrenAchvs[i], _childrenScrollViewItem[i].GetComponent<AchvData>());
                _childrenScrollViewItem[i].gameObject.SetActive(true);

            }
        }

        _childrenUIPanel.clipOffset = _childrenUIPanelOffset;
        _childrenScrollView.transform.localPosition = _childrenScrollViewPos;

        if (_childrenAchvs != null && _childrenAchvs.Count != 0) {

            _childrenGrid.Reposition();
            _childrenScrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Fills one row from an achievement. The notice dot shows when the achievement or any of its
    /// children is unrewarded, but the claim button appears only when the achievement itself is
    /// unrewarded.
    /// </summary>
    private void SetAchvData(Achievement achv, AchvData achvData) {

        if (achv == null || achvData == null) {
            return;
        }
        achvData.id = achv.ID;
        achvData.title.text = achv.Design.Name;
        achvData.contentDesc.text = achv.Design.Description;
        achvData.point.text = achv.Design.Reward.Point.ToString();
        achvData.complete.gameObject.SetActive(achv.IsAchieved);
        SetAchvRewardInfo(
            achv,
            achvData.rewardDesc,
            achvData.rewardDeco
            );

        // Only top-level rows carry plus/minus icons; rows for child achievements keep these icons
        // as they already are.
        if (!achv.HasParent) {
            if (achv.HasChildren) {
                achvData.plus.gameObject.SetActive(!_isParentOpening);
                achvData.minus.gameObject.SetActive(_isParentOpening);
            } else {
                achvData.plus.gameObject.SetActive(false);
                achvData.minus.gameObject.SetActive(false);
            }
        }

        bool isChildrenUnrewarded = false;
        if (achv.HasChildren) {
            for (int i = 0; i < achv.Children.Count; i++) {
                if (achv.Children[i].IsUnrewarded) {
                    isChildrenUnrewarded = true;
                    break;
                }
            }
        } 
        achvData.notice.gameObject.SetActive(achv.IsUnrewarded || isChildrenUnrewarded);

        if (achv.IsUnrewarded) {

            achvData.rewardBtn.gameObject.SetActive(true);

            // onClick is assigned rather than appended, so repeated refreshes of a recycled row
            // leave exactly one handler. Clearing it in the else branch stops a reused row from
            // claiming for data it no longer shows.
            achvData.rewardBtn.gameObject.GetAddComponent<UIEventListener>().onClick = OnRewardItemClicked;
        } else {
            achvData.rewardBtn.gameObject.SetActive(false);

            achvData.rewardBtn.gameObject.GetAddComponent<UIEventListener>().onClick = null;
        
        }
    }

    /// <summary>
    /// Looks each visible row up by its grid Index rather than its array position, and skips hidden
    /// rows and indices outside the current list.
    /// </summary>
    private void RefreshDisplay() {

        for (int idx = 0; idx < _parentScrollViewItem.Length; idx++) {
            if (!_parentScrollViewItem[idx].gameObject.activeInHierarchy) {
                continue;
            }

            int dataIdx = _parentScrollViewItem[idx].Index;

            if (dataIdx < 0 || dataIdx >= _parentAchvs.Count) {
                continue;
            }

            SetAchvData(_parentAchvs[dataIdx], _parentScrollViewItem[idx].GetComponent<AchvData>());                
        }

        for (int idx = 0; idx < _childrenScrollViewItem.Length; idx++) {
            if (!_childrenScrollViewItem[idx].gameObject.activeInHierarchy) {
                continue;
            }

            int dataIdx = _childrenScrollViewItem[idx].Index;

            if (dataIdx < 0 || dataIdx >= _childrenAchvs.Count) {
                continue;
            }

            SetAchvData(_childrenAchvs[dataIdx], _childrenScrollViewItem[idx].GetComponent<AchvData>());
        }
    }

    /// <summary>
    /// Enables claim-all if any parent or any child of a parent is unrewarded. The outer loop stops
    /// at the first parent whose subtree holds one.
    /// </summary>
    private void SetReceiveAllButton() {

        bool isUnrewarded = false;

        for (int i = 0; i < _parentAchvs.Count; i++) {
            if (_parentAchvs[i].IsUnrewarded) {
                isUnrewarded = true;
                break;
            }

            if (_parentAchvs[i].HasChildren) {
                List<Achievement> childrenAchv = _parentAchvs[i].Children;
                
                for (int j = 0; j < childrenAchv.Count; j++) {

                    if (childrenAchv[j].IsUnrewarded) {
                        isUnrewarded = true;
                    }
                }
            }

            if (isUnrewarded == true) {
                break;
            }
        }

        _rewardItemAllButton.isEnabled = isUnrewarded;
    }

    /// <summary>
    /// The clicked row's Index selects the parent achievement. Clicks on achievements without
    /// children do nothing, and otherwise each click toggles between expanded and collapsed.
    /// </summary>
    private void OnClickAchievementButton(GameObject go) {

        UICustomScrollViewItem scrollViewItem = go.GetComponent<UICustomScrollViewItem>();
        if (scrollViewItem == null) return;

        int index = scrollViewItem.Index;

        Achievement achvData = _parentAchvs[index];

        if (!achvData.HasChildren) {
            return;
        }

        if (!_isParentOpening) {
            // The flag is set before OpenParentAchv rewrites the row, so the row draws its minus
            // icon.
            _isParentOpening = true;
            
            OpenParentAchv(scrollViewItem);

            SetAndShowChildrenList(GetChildrenAchvFromParentAchv(achvData));

        } else {
            // The flag is cleared before CloseParentAchv rewrites the rows, so they draw plus
            // icons again.
            _isParentOpening = false;

            CloseParentAchv(scrollViewItem);

            SetAndShowChildrenList(null);
        }
    }

    private void OnSwitchToStory(GameObject go) {

        ChangeType(GroupTypes.Story);
    }

    private void OnSwitchToGreat(GameObject go) {

        ChangeType(GroupTypes.Great);
    }

    private void OnSwitchToCommon(GameObject go) {

        ChangeType(GroupTypes.Common);
    }

    private void OnSwitchToBattle(GameObject go) {

        ChangeType(GroupTypes.Battle);
    }

    /// <summary>
    /// Ignored during a tween so the fly-out cannot be started while another group is still
    /// running.
    /// </summary>
    private void OnClickHomeButton(GameObject go) {

        if (IsTweenGroupPlaying) {
            return;
        }
        
        ActivePanelAchievement(false);
    }

    private void OnOpenKnightPage(GameObject go) {

        SetKnightPageEnable(!_isKnightPageOpening);
    }

    /// <summary>
    /// Finds the clicked button by comparing UIEventListener components, closes the knight page,
    /// shows the chosen name and sends code 2 with the knight ID.
    /// </summary>
    private void OnKnightSelected(GameObject go) {

        for (int i = 0; i < _knightBtn.Length; i++) {
            if (_knightBtn[i].BtnCollider.GetComponent<UIEventListener>() != go.GetComponent<UIEventListener>()) {
                continue;
            }
            
            int knightID = _knightBtn[i].KnightID;
            
            SetKnightPageEnable(false);
            
            _selectedKnightName.text = _knightBtn[i].KnightName.text;

            Event.Dispatch(2, new PanelAchievementEvent(knightID));
        }

    }

    /// <summary>
    /// The claim button is a child of the row, so the AchvData on its parent supplies the
    /// achievement ID sent with code 4.
    /// </summary>
    private void OnRewardItemClicked(GameObject go) {

        Transform parentTrans = go.transform.parent;
        AchvData achvData = parentTrans.gameObject.GetComponent<AchvData>();
        if (achvData == null) {
            return;
        }
        int achvID = achvData.id;

        Event.Dispatch(4, new PanelAchievementEvent(achvID));

    }

    private void OnRewardItemAllClicked(GameObject go) {

        Event.Dispatch(5, new PanelAchievementEvent());

    }

    /// <summary>
    /// One-time setup. It wires listeners, disables child tweeners so they run only through the
    /// UIPlayTween groups, and records the pools and rest scroll positions before any list is
    /// shown.
    /// </summary>
    private void Init() {

        if (_isInitDone) {
            return;
        }

        _homeButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnClickHomeButton;

        _storyButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnSwitchToStory;
        _greatButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnSwitchToGreat;
        _commonButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnSwitchToCommon;
        _battleButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnSwitchToBattle;

        _knightPageButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnOpenKnightPage;

        _rewardItemAllButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnRewardItemAllClicked;
        
        // The Common group is the starting selection, so the knight page button is hidden.
        ActiveKnightPageButton(GroupTypes.Common);

        // Init Knight select button event listener
        for (int i = 0; i < _knightBtn.Length; i++) {

            if (_knightBtn[i].BtnCollider != null) {
                _knightBtn[i].BtnCollider.gameObject.GetAddComponent<UIEventListener>().onClick = OnKnightSelected;
                _knightBtn[i].BtnCollider.gameObject.SetActive(true);
            }
        }

        // Disable all tweeners
        UITweener[] tweeners = GetComponentsInChildren<UITweener>();
        // Disabled so the tweeners do not play on their own when the panel activates; they run
        // only when a group is played.
        for (int i = 0; i < tweeners.Length; ++i) {
            tweeners[i].enabled = false;
        }

        // Get tween group
        _uiPlayTweens = new Dictionary<TweenGroup, UIPlayTween>();
        UIPlayTween[] uiPlayTweens = GetComponents<UIPlayTween>();
        for (int i = 0; i < uiPlayTweens.Length; ++i) {
            // Each group plays the tweeners of child objects too and restarts from the beginning
            // each time it is played.
            uiPlayTweens[i].includeChildren = true;
            uiPlayTweens[i].resetOnPlay = true;
            _uiPlayTweens.Add((TweenGroup)uiPlayTweens[i].tweenGroup, uiPlayTweens[i]);
        }

        // Parent scroll view
        _parentScrollViewItem = _parentGrid.GetComponentsInChildren<UICustomScrollViewItem>();
        // hideInactive keeps hidden rows from taking grid slots, and the callback refills rows the
        // grid recycles during a drag.
        _parentGrid.onDragChangeItem = ParentAchvDragChangeItem;
        _parentGrid.hideInactive = true;

        // Recorded here, before any list is shown, as the rest position that every rebuild
        // restores.
        _parentUIPanelOffset = _parentUIPanel.clipOffset;
        _parentScrollViewPos = _parentScrollView.transform.localPosition;

        for (int i = 0; i < _parentScrollViewItem.Length; i++) {
            // Only parent rows respond to clicks; child rows act only through their claim buttons.
            _parentScrollViewItem[i].gameObject.GetAddComponent<UIEventListener>().onClick = OnClickAchievementButton;
            _parentScrollViewItem[i].gameObject.SetActive(false);
        }

        // Children scroll view
        _childrenScrollViewItem = _childrenGrid.GetComponentsInChildren<UICustomScrollViewItem>();
        _childrenGrid.onDragChangeItem = ChildrenAchvDragChangeItem;
        _childrenGrid.hideInactive = true;

        _childrenUIPanelOffset = _childrenUIPanel.clipOffset;
        _childrenScrollViewPos = _childrenScrollView.transform.localPosition;

        for (int i = 0; i < _childrenScrollViewItem.Length; i++) {
            _childrenScrollViewItem[i].gameObject.SetActive(false);
        }

        // Common list on at start
        _commonButton.GetComponent<UIToggle>().startsActive = true;

        _knightPage.SetActive(false);

        _isParentOpening = false;
        _isKnightPageOpening = false;
        _isTweenGroupPlaying = false;

        _isInitDone = true;
    }

    /// <summary>
    /// _parentAchvs holds the very list object the caller passed in, so Clear empties that list
    /// too. _childrenAchvs is a copy, so clearing it leaves the achievement's own Children list
    /// unchanged.
    /// </summary>
    private void UnInit() {

        Event = null;

        _characterTbl = null;
        _itemTbl = null;
        _syscostTbl = null;

        if (_uiPlayTweens != null) {
            _uiPlayTweens.Clear();
            _uiPlayTweens = null;
        }

        if (_parentAchvs != null) {
            _parentAchvs.Clear();
            _parentAchvs = null;
        }

        if (_childrenAchvs != null) {
            _childrenAchvs.Clear();
            _childrenAchvs = null;
        }

        _parentScrollViewItem = null;
        _childrenScrollViewItem = null;
    }

    /// <summary>
    /// Hides every parent row except the clicked one and rewrites that row. It saves the current
    /// scroll state for CloseParentAchv, then resets the scroll so the single row sits at the top.
    /// </summary>
    private void OpenParentAchv(UICustomScrollViewItem svItem) {
        
        for (int i = 0; i < _parentScrollViewItem.Length; i++) {

            if (_parentScrollViewItem[i] == svItem) {
                svItem.gameObject.SetActive(true);

                int index = svItem.Index;
                SetAchvData(_parentAchvs[index], svItem.GetComponent<AchvData>());
                
            } else {
                _parentScrollViewItem[i].gameObject.SetActive(false);
            }
        }

        _tempScrollViewPos = _parentScrollView.transform.localPosition;
        _tempUIPanelOffset = _parentUIPanel.clipOffset;

        _parentScrollView.ResetPosition();
    }

    /// <summary>
    /// Reactivates rows up to the data count and refills them by their Index. Then it resets the
    /// scroll and restores the saved position, in that order; the other way round, ResetPosition
    /// would overwrite the restore.
    /// </summary>
    private void CloseParentAchv(UICustomScrollViewItem svItem) {
        
        for (int i = 0; i < _parentScrollViewItem.Length; i++) {
            
            if (i >= _parentAchvs.Count) {
                _parentScrollViewItem[i].gameObject.SetActive(false);
            } else {
                _parentScrollViewItem[i].gameObject.SetActive(true);

                int dataIndex = _parentScrollViewItem[i].Index;

                if (dataIndex < 0 || dataIndex >= _parentAchvs.Count) {
                    continue;
                }

                SetAchvData(_parentAchvs[dataIndex], _parentScrollViewItem[i].GetComponent<AchvData>());
            }
        }

        _parentScrollView.ResetPosition();
        _parentScrollView.transform.localPosition = _tempScrollViewPos;
        _parentUIPanel.clipOffset = _tempUIPanelOffset;
    }

    /// <summary>
    /// An unknown group logs a warning and returns before setting the flag, so cb never runs;
    /// without a FlyOut group, for example, code 1 is never dispatched.
    /// </summary>
    private void PlayTweenGroup(TweenGroup group, bool forward, Action cb) {
        
        if (!_uiPlayTweens.ContainsKey(group)) {
            Log.Warn("Unknown tween group to play : {0}", group);
            return;
        }

        _isTweenGroupPlaying = true;

        // play tween
        UIPlayTween uiPlayTween = _uiPlayTweens[group];
        // NGUI's true argument registers the handler as one-shot, so each play adds one handler
        // that fires once.
        EventDelegate.Add(uiPlayTween.onFinished, delegate {

            // call onFinished function
            if (cb != null) {
                cb();
            }

            _isTweenGroupPlaying = false;
        }, true);
        uiPlayTween.Play(forward);
    }

    // Update achievement data when nagative drag change the data index
    private bool ParentAchvDragChangeItem(int idx, UICustomScrollViewItem item) {

        // While a parent is expanded only one data item exists, so dragging cannot recycle rows
        // into other parents.
        int dataCount = _isParentOpening ? 1 : _parentAchvs.Count;

        if (idx < 0 || idx >= dataCount) {
            return false;
        }

        SetAchvData(_parentAchvs[idx], item.GetComponent<AchvData>());

        return true;
    }

    // Update achievement data when nagative drag change the data index
    private bool ChildrenAchvDragChangeItem(int idx, UICustomScrollViewItem item) {

        if (idx < 0 || idx >= _childrenAchvs.Count) {
            return false;
        }

        SetAchvData(_childrenAchvs[idx], item.GetComponent<AchvData>());

        return true;
    }

    /// <summary>
    /// Shows the knight page button only for Story, closes the knight page, and sends code 3 with
    /// the group.
    /// </summary>
    private void ChangeType(GroupTypes type) {

        ActiveKnightPageButton(type);
        Event.Dispatch(3, new PanelAchievementEvent(type));
    }

    private void ActiveKnightPageButton(GroupTypes type) {

        _knightPageButton.gameObject.SetActive(type == GroupTypes.Story ? true : false);
        SetKnightPageEnable(false);
    }

    /// <summary>
    /// Keeps the open flag and the page object in step, so the toggle in OnOpenKnightPage stays
    /// correct.
    /// </summary>
    private void SetKnightPageEnable(bool enable) {

        _isKnightPageOpening = enable;

        _knightPage.SetActive(enable);
    }
        
    /// <summary>
    /// Chooses a message ID and its arguments by reward kind, in priority order: item, then
    /// unlocked character, then CG. If the reward is none of these the ID stays 0, the decoration
    /// sprite is hidden and the label is cleared.
    /// </summary>
    private void SetAchvRewardInfo(Achievement achv, UILabel uiLabel, UISprite uiSpriteDeco) {

        if (achv == null || achv.Design == null || achv.Design.Reward == null || uiLabel == null) {
            return;
        }

        int sysMsgID = 0;
        // By default the label's current text is the argument, and the CG branch keeps that
        // default.
        object[] sysMsgObjs = new object[1] { uiLabel.text };

        if (achv.Design.Reward.ItemID != 0) {
            // 獲得道具

            ConfigSetup m_config = SingletonBase<ConfigManager>.Instance.GetConfig<ConfigSetup>();
            // Only in this mode can the reward item count be discounted.
            bool isQuestNeedCount = SingletonBase<Player>.Instance.PlayerSchedule.EnableQuota || m_config.Runtime.IsFreeApp;

            // 獲得道具 - 獲得折扣?
            int itemID = achv.Design.Reward.ItemID;
            string itemName = GetRewardItemName(itemID);
            int rewardItemCount = achv.Design.Reward.ItemCount;

            if (isQuestNeedCount) {

                SystemCostDesignData systemCostDesignData = _syscostTbl.GetDesignData((int)Game.Const.SystemMsg.System_Msg_Needed_To_Discount_Type);
                    
                if (systemCostDesignData != null
                    && itemID == systemCostDesignData.type) {
                    // The design amount is a percentage and the result is truncated; for example,
                    // 5 items at amount 50 give (int)(5 × 0.5) = 2.
                    rewardItemCount = (int)(rewardItemCount * (systemCostDesignData.amount / 100f));
                }
            }
            // Stamina rewards use a message whose argument order is count then name; other items
            // use name then count.
            if (itemID == (int)Game.Backpack.ItemType.STAMINA ||
                        itemID == (int)Game.Backpack.ItemType.STAMINA_MAX)
            {
                sysMsgID = (int)SystemMsg.Achievement_Reward_Item_Stamina;
                sysMsgObjs = new object[2] { rewardItemCount, itemName };

            } else {
                sysMsgID = (int)SystemMsg.Achievement_Reward_Item;
                sysMsgObjs = new object[2] { itemName, rewardItemCount };

            }

        } else if (achv.Design.Reward.UnlockCharacterID != 0) {
            // 解鎖隊友

            int characterID = achv.Design.Reward.UnlockCharacterID;
            string characterName = GetRewardUnLockCharacterName(characterID);

            sysMsgID = (int)SystemMsg.Achievement_Reward_UnLockChatacter;
            sysMsgObjs = new object[1] { characterName };

        } else if (achv.Design.Reward.UnlockCGID != 0) {
            // 解鎖 CG

            sysMsgID = (int)SystemMsg.Achievement_Reward_UnLockCG;

        }

        uiSpriteDeco.gameObject.SetActive(sysMsgID != 0 ? true : false);
        ChangeUILabelText(uiLabel, sysMsgID, sysMsgObjs);
    }
    
    /// <summary>
    /// Returns a new list rather than the achievement's own Children, so the clearing in UnInit
    /// cannot empty the achievement data.
    /// </summary>
    private List<Achievement> GetChildrenAchvFromParentAchv(Achievement parentAchv) {

        List<Achievement> childrenAchv = new List<Achievement>();

        if (parentAchv == null || parentAchv.Children == null || parentAchv.Children.Count <= 0) {
            return childrenAchv;
        }

        for (int i = 0; i < parentAchv.Children.Count; i++) {
            childrenAchv.Add(parentAchv.Children[i]);
        }

        return childrenAchv;
    }
    
    /// <summary>
    /// Returns null when no item table is set or the ID is not in it.
    /// </summary>
    private string GetRewardItemName(int itemID) {

        if (_itemTbl == null || !_itemTbl.IsIDExist(itemID)) {
            return null;
        }

        return _itemTbl.GetDesignData(itemID).name;
    }
    
    private string GetRewardUnLockCharacterName(int characterID) {

        if (_characterTbl == null || !_characterTbl.IsIDExist(characterID)) {
            return null;
        }

        return _characterTbl.GetDesignData(characterID).shortName;
    }
    
    /// <summary>
    /// With ID 0 the text is cleared, and then SetNewIdAndChangeText still runs with ID 0 and the
    /// given arguments.
    /// </summary>
    private void ChangeUILabelText(UILabel uiLabel, int sysMsgID, object[] sysMsgObjs) {

        UILabelString uiLabelString = uiLabel.gameObject.GetAddComponent<UILabelString>();

        if (uiLabelString == null) {
            return;
        }

        if (sysMsgID == 0) {
            uiLabelString.ClearText();
        }

        if (sysMsgObjs == null) {
            sysMsgObjs = new object[1] { uiLabel.text }; 
        }

        uiLabelString.SetNewIdAndChangeText(sysMsgID, sysMsgObjs);
    }

    /// <summary>
    /// Opening plays the fly-in. Closing plays the fly-out, and when it finishes the knight page
    /// closes and code 1 is sent.
    /// </summary>
    private void ActivePanelAchievement(bool active) {

        if (active) {
            
            PlayTweenGroup(TweenGroup.FlyIn, true, null);

        } else {
            
            Action cb = delegate {

                SetKnightPageEnable(false);

                this.Event.Dispatch(1, new PanelAchievementEvent());
            };

            PlayTweenGroup(TweenGroup.FlyOut, true, cb);
        }
    }
}

}
