/*
 * Animates a knockout bracket from a flat competitor list. With the default array sizes, slots 0-7
 * hold the quarter-finalists, 8-11 the semi-finalists, 12-13 the finalists and 14 the champion,
 * and each later slot holds the winner of two earlier slots. SetDesignTable must be called first,
 * because every icon is looked up through it. SetInitIconStatus redraws already-decided slots at
 * once; ShowIconPerforming then starts a coroutine that waits for Init (run on enable), plays the
 * fly-in when the bracket starts at the quarter-finals, and reveals each remaining match in turn.
 * After the last match it dispatches SHOW_COMPETITOR_OVER on Event.
 */
namespace Game.Gui.Panel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Game.Competition;
    using Game.Core.Event;
    using Game.Core.Extension;
    using Game.Form.Table;
    using TitanUtil;
    using UnityEngine;

    public class PanelCompetition : Core.Gui.Panel.PanelBase
    {
        #region Constant

        /// <summary>
        /// Speed value handed to every LineItem.Perform call.
        /// </summary>
        private const float _LINE_ACTOIN_SPEED = 3f;
        /// <summary>
        /// Seconds paused before the first match reveal, and again after the last one before the
        /// over event is sent.
        /// </summary>
        private const float _PERFORM_INTERVAL = 2f;
        /// <summary>
        /// Seconds paused after each revealed match before the next one starts.
        /// </summary>
        private const float _CHARACTER_INTERVAL = 0.5f;
        /// <summary>
        /// Sprite name that Init puts on the semi-final and final icons to clear them.
        /// </summary>
        private const string _ICON_NONE = "icon_none";

        #endregion

        [SerializeField]
        private UISprite _championIcon;

        [SerializeField]
        private UISprite _championLight;

        /// <summary>
        /// Quarter-final icons. Their count sets where the semi-final slots begin in the competitor
        /// list (8 by default), and each icon needs a TweenPosition for the fly-in.
        /// </summary>
        [SerializeField]
        private UISprite[] _quarterIcon = new UISprite[8];

        [SerializeField]
        private UISprite[] _semiIcon = new UISprite[4];

        [SerializeField]
        private UISprite[] _finalIcon = new UISprite[2];

        /// <summary>
        /// One bracket line per match, indexed by list slot minus the semi-final start: 0-3 join
        /// quarter-final pairs, 4-5 join semi-final pairs, and 6 is the final.
        /// </summary>
        [SerializeField]
        private LineItem[] _lineItem = new LineItem[7];

        /// <summary>
        /// A single extra icon reused for every match; it flies from the winner's slot to the slot
        /// the winner advances into.
        /// </summary>
        [SerializeField]
        private UISprite _movingIcon;

        /// <summary>
        /// Used only as a template: its duration and delay are copied onto the TweenPosition of
        /// _movingIcon.
        /// </summary>
        [SerializeField]
        private TweenPosition _tweenPosition;

        /// <summary>
        /// Template whose from color marks an active icon and whose to color marks a loser; its
        /// timing is copied onto each loser's TweenColor.
        /// </summary>
        [SerializeField]
        private TweenColor _tweenColor;
      
        public PanelCompetition()
        {
        }

        protected override void OnPanelAwake()
        {
            // Cleared here so that the next enable runs Init once; the coroutine waits on this
            // flag.
            this._isInitDone = false;

            this.Event = new EventDispatcher<PanelCompetitionEvent>();
        }

        protected override void OnPanelStart()
        { 
        }

        protected override void OnPanelUpdate()
        { 
        }

        protected override void OnPanelEnable()
        {
            // Init returns at once if it has already run, so re-enabling the panel does not
            // rebuild the tween players.
            this.Init();
        }

        protected override void OnPanelDisable()
        { 
        }

        protected override void OnPanelDestroy()
        {
            // During application shutdown, teardown is skipped entirely.
            if (Core.Common.GameRuntime.IsShuttingDown)
            {
                return;
            }

            this.UnInit();
        }

        public EventDispatcher<PanelCompetitionEvent> Event { get; private set; }

        public void SetDesignTable(CharacterDesignTable characterTbl)
        {
            this._characterTbl = characterTbl;
        }

        /// <summary>
        /// Call before ShowIconPerforming when resuming mid-bracket, so that the slots before
        /// startPosition show their results without animation.
        /// </summary>
        public void SetInitIconStatus(int startPosition, List<int> competitorList)
        {
            this.OnSetInitIconStatus(startPosition, competitorList); 
        }

        public void ShowIconPerforming(int startPosition, List<int> competitorList)
        {
            this.StartCoroutine(this.OnShowIconPerforming(startPosition, competitorList));
        }

        private void OnSetInitIconStatus(int startPosition, List<int> competitorList)
        {
            var semiStart = this._quarterIcon.Length;
            if (startPosition < semiStart)
            {
                return;
            }

            // 把已經上過場的人的圖標設置好（可能有晉級的情形）
            for (var i = 0; i < startPosition; i++)
            {
                var charID = competitorList[i];
                var iconID = this._characterTbl.GetDesignData(charID).icon;
                var targetSprite = this.GetSpriteByListIndex(i);
                // For quarter-final slots these indexes are negative, so GetSpriteByListIndex
                // returns null and the bracket-line step below is skipped.
                var parentIndexA = (i - semiStart) * 2;
                var parentIndexB = ((i - semiStart) * 2) + 1;
                if (targetSprite != null)
                {
                    targetSprite.gameObject.SetActive(true);
                    targetSprite.color = this._tweenColor.from;
                    this.ChangeUISpriteAtlasAndIcon(targetSprite, iconID);

                    var winSprite = this.GetSpriteByListIndex(parentIndexA);
                    var loseSprite = this.GetSpriteByListIndex(parentIndexB);
                    if (winSprite != null && loseSprite != null)
                    {
                        var lineIndex = i - semiStart;

                        // The slot holds the winner's id, so a match with parent A means A won and
                        // B gets the loser tint.
                        if (charID == competitorList[parentIndexA])
                        {
                            loseSprite.color = this._tweenColor.to;
                            this.LineItemPerform(lineIndex, true, false);
                        }
                        else
                        {
                            // 勝的是父項B
                            winSprite.color = this._tweenColor.to;
                            this.LineItemPerform(lineIndex, false, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits one frame at a time until Init has run, since the sprites and tween players that
        /// Init prepares are used below.
        /// </summary>
        private IEnumerator OnShowIconPerforming(int startPosition, List<int> competitorList)
        {
            // 等初始化完畢
            while (!this._isInitDone)
            {
                yield return null;
            }

            var semiStart = this._quarterIcon.Length;
            // Slot of the champion: 14 with the default sizes (8 + 4 + 2). Its match is the final
            // between slots 12 and 13.
            var championStart = this._quarterIcon.Length + this._semiIcon.Length + this._finalIcon.Length;

            // 新的比賽開始，顯示入場動畫
            // 如果這次比賽是從八強開始那就要顯示入場動畫
            if (startPosition < semiStart)
            {
                // 旗標表示目前是動畫狀態（入場動畫）
                var isShowingInitMember = true;

                // 把八強顯示圖片打開
                for (var i = 0; i < this._quarterIcon.Length; i++)
                {
                    var charID = competitorList[i];
                    var iconID = this._characterTbl.GetDesignData(charID).icon;
                    this._quarterIcon[i].gameObject.SetActive(true);
                    this.ChangeUISpriteAtlasAndIcon(this._quarterIcon[i], iconID);

                    // Each quarter-final icon is placed at its TweenPosition start and given the
                    // active tint, ready for the FlyIn group to move it in.
                    var tp = this._quarterIcon[i].gameObject.GetComponent<TweenPosition>();
                    this._quarterIcon[i].color = this._tweenColor.from;
                    this._quarterIcon[i].transform.localPosition = tp.from;
                }

                // The FlyIn group's finish callback clears the flag that the loop below waits on.
                Action action = () => { isShowingInitMember = false; }; 
                this.PlayTweenGroup(TweenGroup.FlyIn, true, action);

                while (isShowingInitMember)
                {
                    yield return null;
                }
            }

            // 配置間隔
            yield return new WaitForSeconds(_PERFORM_INTERVAL);
            // Slots below semiStart were handled by the fly-in. Each later slot is one match, and
            // the matches are revealed in order.
            for (var i = startPosition; i < competitorList.Count; i++)
            {
                // 入場動作上面已經處理了，這邊不用特別執行
                if (i < semiStart) 
                {
                    continue; 
                }

                var charID = competitorList[i];
                var iconID = this._characterTbl.GetDesignData(charID).icon;
                var targetSprite = this.GetSpriteByListIndex(i);
                // Parents of slot i; for example, i = 9 gives (9 - 8) * 2 = 2 and 3.
                var parentIndexA = (i - semiStart) * 2;
                var parentIndexB = ((i - semiStart) * 2) + 1;
                if (targetSprite != null)
                {
                    var isParentAWon = true;

                    // 把流動角色圖片改成贏家的角色
                    this.ChangeUISpriteAtlasAndIcon(this._movingIcon, iconID);
                    var winSprite = this.GetSpriteByListIndex(parentIndexA);
                    var loseSprite = this.GetSpriteByListIndex(parentIndexB); 

                    // 變色動作
                    if (charID == competitorList[parentIndexB])
                    {
                        // 勝的是父項B
                        isParentAWon = false;
                        winSprite = this.GetSpriteByListIndex(parentIndexB);
                        loseSprite = this.GetSpriteByListIndex(parentIndexA);
                        this._movingIcon.transform.position = winSprite.transform.localPosition;
                    }

                    // 輸的顏色要變灰
                    var tc = loseSprite.gameObject.GetAddComponent<TweenColor>();
                    tc.from = this._tweenColor.from;
                    tc.to = this._tweenColor.to;
                    tc.duration = this._tweenColor.duration;
                    tc.delay = this._tweenColor.delay;
                    
                    // 變色旗標
                    var isIconColorPerforming = true;

                    // 加入tweenColor事件處理事件
                    EventDelegate.Add(tc.onFinished, new EventDelegate.Callback(() => 
                    {
                        isIconColorPerforming = false;
                    }), true);
                    
                    tc.ResetToBeginning();
                    tc.PlayForward();
                    
                    // 等到變色動作完畢
                    while (isIconColorPerforming)
                    {
                        yield return null;
                    }

                    // The line index equals the match number counted from the first semi-final
                    // slot; LineItemPerform chooses the line shape from it.
                    var lineIndex = i - semiStart;
                    this.LineItemPerform(lineIndex, isParentAWon);
                    while (this._lineItem[lineIndex].IsPerforming)
                    {
                        yield return null;
                    }

                    // 決賽是最後一屆，沒有流動角色的動畫
                    if (i != championStart)
                    {
                        // 移動動畫-開旗標
                        this._movingIcon.gameObject.SetActive(true);

                        // The flight runs from the winner's local position to the target slot's
                        // local position, using the template's timing.
                        var tp = this._movingIcon.gameObject.GetAddComponent<TweenPosition>();
                        tp.from = winSprite.transform.localPosition;
                        tp.to = targetSprite.transform.localPosition;
                        tp.duration = this._tweenPosition.duration;
                        tp.delay = this._tweenPosition.delay;

                        // 執行移動過程旗標
                        var isMovingIconPerforming = true;
                        EventDelegate.Add(tp.onFinished, new EventDelegate.Callback(() => 
                        {
                            isMovingIconPerforming = false;
                        }), true);
                        
                        tp.ResetToBeginning();
                        tp.PlayForward();

                        // 等移動動畫執行完畢
                        while (isMovingIconPerforming)
                        {
                            yield return null;
                        }
                    }

                    // 男女主角圖片打開
                    targetSprite.gameObject.SetActive(true);
                    targetSprite.color = this._tweenColor.from;
                    this.ChangeUISpriteAtlasAndIcon(targetSprite, iconID);

                    // 前面動畫都打完了，但決賽還得顯示一下冠軍光
                    if (i == championStart)
                    {
                        this._championLight.gameObject.SetActive(true);
                        
                        // 產生動畫-光是要閃爍的所以flag只到產生動畫的地方
                        this.PlayTweenGroup(TweenGroup.Champion, true);                        
                    }

                    // 兩個動畫配置間隔
                    yield return new WaitForSeconds(_CHARACTER_INTERVAL);
                }

                // 每次動畫演務完要把流動角色關掉
                this._movingIcon.gameObject.SetActive(false);
            }

            // 等最後一個演完再停一下後切面板
            yield return new WaitForSeconds(_PERFORM_INTERVAL);
            this.Event.Dispatch(PanelCompetitionEventType.SHOW_COMPETITOR_OVER, new PanelCompetitionEvent());
        }

        /// <summary>
        /// Disables every child tweener whose group number is a TweenGroup value, so those tweeners
        /// do not play by themselves. It then adds one UIPlayTween per group to play all child
        /// tweeners of that group on demand, and resets every bracket icon to an empty state.
        /// </summary>
        private void Init()
        {
            if (this._isInitDone)
            {
                return;
            }

            UITweener[] tweeners = this.GetComponentsInChildren<UITweener>();
            for (var i = 0; i < tweeners.Length; i++)
            {
                if (Enum.IsDefined(typeof(TweenGroup), tweeners[i].tweenGroup))
                {
                    tweeners[i].enabled = false;
                }
            }

            this._uiPlayTween = new Dictionary<TweenGroup, UIPlayTween>();

            // 建立、設定一個群組，如果動畫有被設定是在某群組裡面的，就統一由同一個第三放動畫進行播放
            foreach (var e in Enum.GetValues(typeof(TweenGroup)))
            {
                this._uiPlayTween.Add((TweenGroup)e, this.gameObject.AddComponent<UIPlayTween>());
            }

            foreach (var e in this._uiPlayTween.Keys)
            {
                var playTween = this._uiPlayTween[e];
                playTween.includeChildren = true;
                playTween.tweenGroup = (int)e;
                // resetOnPlay makes each play start the group's tweeners from their beginning.
                playTween.resetOnPlay = true;
            }

            // 初始時隱藏所有圖
            for (var i = 0; i < this._quarterIcon.Length; ++i)
            {
                this._quarterIcon[i].gameObject.SetActive(false);
            }

            for (var i = 0; i < this._semiIcon.Length; ++i)
            {
                this._semiIcon[i].spriteName = _ICON_NONE;
            }

            for (var i = 0; i < this._finalIcon.Length; ++i)
            {
                this._finalIcon[i].spriteName = _ICON_NONE;
            }

            this._championIcon.gameObject.SetActive(false);
            this._championLight.gameObject.SetActive(false);

            this._movingIcon.gameObject.SetActive(false);

            this._isInitDone = true;
        }

        /// <summary>
        /// Only drops references; the UIPlayTween components added in Init stay on the GameObject.
        /// </summary>
        private void UnInit()
        {
            this.Event = null;

            if (this._uiPlayTween != null)
            {
                this._uiPlayTween.Clear();
                this._uiPlayTween = null;
            }
        }

        /// <summary>
        /// Maps a flat competitor-list slot to its sprite. With the default sizes, 0-7 are
        /// quarter-finals, 8-11 semi-finals, 12-13 finals and 14 the champion, so 13 gives
        /// _finalIcon[1]. Negative slots return null silently; slots past the champion log an error
        /// and return null.
        /// </summary>
        private UISprite GetSpriteByListIndex(int index)
        {
            var quaterStart = 0;
            var semiStart = quaterStart + this._quarterIcon.Length;
            var finalStart = semiStart + this._semiIcon.Length;
            var championStart = finalStart + this._finalIcon.Length;

            UISprite ret = null;
            if (index < quaterStart)
            {
                return ret;
            }
            else if ((index >= quaterStart) && (index < semiStart))
            {
                ret = this._quarterIcon[index - quaterStart];
            }
            else if ((index >= semiStart) && (index < finalStart))
            {
                ret = this._semiIcon[index - semiStart];
            }
            else if ((index >= finalStart) && (index < championStart))
            {
                ret = this._finalIcon[index - finalStart];
            }
            else if (index == championStart)
            {
                ret = this._championIcon;
            }
            else
            {
                Log.Error("Get wrong index : {0}", index);
            }

            return ret;
        }

        private void LineItemPerform(int lineIndex, bool isParentAWon, bool showAction = true)
        {
            if ((lineIndex < 0) || (lineIndex >= _lineItem.Length))
            {
                return;
            }

            // 八強到四強的線段
            if (lineIndex < 4)
            {
                if (isParentAWon == true)
                {
                    this._lineItem[lineIndex].Perform(LineType.Type1, showAction, _LINE_ACTOIN_SPEED);
                }
                else
                {
                    this._lineItem[lineIndex].Perform(LineType.Type2, showAction, _LINE_ACTOIN_SPEED);
                }
            }
            else
            {
                if (isParentAWon == true)
                {
                    this._lineItem[lineIndex].Perform(LineType.Type3, showAction, _LINE_ACTOIN_SPEED);
                }
                else
                {
                    this._lineItem[lineIndex].Perform(LineType.Type4, showAction, _LINE_ACTOIN_SPEED);
                }
            }
        }

        private void ChangeUISpriteAtlasAndIcon(UISprite uiSprite, int iconID)
        {
            // An icon id of zero leaves the sprite as it is.
            if (iconID == 0)
            {
                return;
            }

            // The atlas assigner component is added on first use and reused afterwards.
            var spriteAssigner = uiSprite.gameObject.GetAddComponent<Core.Gui.Component.AssignAtlasCtrl>();
            if (spriteAssigner != null)
            {
                spriteAssigner.SetIconAtlasById(iconID);
            } 
        }

        #region tween

        /// <summary>
        /// The values must equal the tweenGroup numbers set on the child tweeners; Init disables
        /// and groups only the tweeners whose group appears here.
        /// </summary>
        private enum TweenGroup
        {
            ///<summary>
            ///勝出冠軍後的持續閃爍動畫
            ///</summary>
            Champion = 2,

            ///<summary>
            ///一開始八強出現的入場動畫
            ///</summary>
            FlyIn = 3
        }

        private Dictionary<TweenGroup, UIPlayTween> _uiPlayTween;

        /// <summary>
        /// Warns and returns for a group that has no player. The callback is registered one-shot,
        /// so it runs only when this play finishes.
        /// </summary>
        private void PlayTweenGroup(TweenGroup group, bool forward, Action cb = null)
        {
            if (!this._uiPlayTween.ContainsKey(group))
            {
                Log.Warn("Unknown tween group to play {0}", group);
                return;
            }

            var playTween = this._uiPlayTween[group];
            EventDelegate.Add(playTween.onFinished, new EventDelegate.Callback(() =>
            {
                if (cb != null)
                {
                    cb();
                }
            }), true);

            playTween.Play(forward);
        }
        #endregion

        #region "~UI"
        /// <summary>
        /// False from awake until Init finishes; OnShowIconPerforming waits on it.
        /// </summary>
        private bool _isInitDone;

        /// <summary>
        /// Source of each competitor's icon id; it must be set before either bracket method runs.
        /// </summary>
        private CharacterDesignTable _characterTbl;
        #endregion
    }

    /// <summary>
    /// Carries no data; the event type alone tells listeners what happened.
    /// </summary>
    public sealed class PanelCompetitionEvent : EventBase
    {
        public PanelCompetitionEvent()
        {
        } 
    }
}
