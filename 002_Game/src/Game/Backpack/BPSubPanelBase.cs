/*
 * Base class for the sub-panels inside the backpack panel: it drives each sub-panel through a
 * BeforeEnter, Enter, BeforeExit, Exit sequence and lets subclasses join in through the protected
 * On* hooks. Each public step first calls Init if needed, so a panel can be entered without a
 * separate setup call. Each step does nothing while GameRuntime.IsShuttingDown is set. Init
 * disables the grouped child tweens and adds one UIPlayTween per TweenGroup, and PlayTweenGroup
 * plays these on demand. Destroying the panel runs OnBaseDestroy and then UnInit, which also
 * resets Event, the player references and state.
 */
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Backpack;
using TitanUtil;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Game.Backpack
{
    /// <summary>
    /// 背包子面板基类
    /// </summary>
    public class BPSubPanelBase : PanelBase
    {
        /// <summary>
        /// Lifecycle of a sub-panel. The base hooks set ReadyToEnter and ReadyToExit, Enter and
        /// Exit set Entered and Exited, and UnInit returns to None.
        /// </summary>
        public enum State
        {
            None = 0,
            ReadyToEnter = 1,
            Entered = 2,
            ReadyToExit = 3,
            Exited = 4,
        }

        #region Property

        /// <summary>
        /// Created lazily on first read. Setting it to null, as UnInit does, drops all listeners,
        /// and the next read builds an empty dispatcher.
        /// </summary>
        public EventDispatcher<PanelBackpackEvent> Event
        {
            get
            {
                if (_event == null)
                {
                    _event = new EventDispatcher<PanelBackpackEvent>();
                }
                return _event;
            }
            set
            {
                _event = value;
            }
        }
        protected Player player { get; private set; }
        protected PlayerBackpack playerBackpack { get; private set; }

        /// <summary>
        /// Write-only entry point for the owning panel. The backpack is read from the player only
        /// when the value is non-null, so assigning null clears player but leaves playerBackpack as
        /// it was.
        /// </summary>
        public Player Player
        {
            set
            {
                player = value;
                if (player != null)
                {
                    playerBackpack = player.PlayerBackpack;
                }
            }
        }

        /// <summary>
        /// Assigned from outside but readable only by this class and its subclasses.
        /// </summary>
        public SceneGlobal SceneGlobal
        {
            protected get; set;
        }

        public State state { get; protected set; }

        /// <summary>
        /// 动画组是否正在播放
        /// 在动画播放时屏蔽除Close以外的面板按钮
        /// 设置动画播放状态
        /// </summary>
        public bool IsTweenGroupPlaying { get; protected set; }

        /// <summary>
        /// 是否可以点击Home键返回
        /// 切换新面板时设置
        /// </summary>
        public bool EnabledBackHome { get; protected set; }
        #endregion

        #region Main
        protected override void OnPanelAwake()
        {
        }

        protected override void OnPanelStart()
        {
        }

        protected override void OnPanelUpdate()
        {
        }

        protected override void OnPanelEnable()
        {
        }

        protected override void OnPanelDisable()
        {
        }

        /// <summary>
        /// Nothing is released during shutdown. Otherwise the subclass hook runs before UnInit, so
        /// subclasses still see their initialized state.
        /// </summary>
        protected override void OnPanelDestroy()
        {
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }
            OnBaseDestroy();
            UnInit();
        }
        #endregion

        #region 基类方法
        protected override void OnParentSetted()
        {
        }
        #endregion

        #region Public
        /// <summary>
        /// 初始化面板元素
        /// </summary>
        protected void Init()
        {
            // Init is reached lazily from every public step, so this guard keeps the play-tween
            // components from being added twice.
            if (_initDone)
            {
                return;
            }
            _initDone = true;

            //禁用子面板内元素组播放动画
            UITweener[] twnrs = GetComponentsInChildren<UITweener>(true);
            // Tweens in group 0 keep their own enabled state. Tweens in any other group are
            // switched off so they only run when a UIPlayTween plays their group.
            for (int i = 0; i < twnrs.Length; ++i)
            {
                //初始化动画组
                if (twnrs[i].tweenGroup == 0)
                {
                    continue;
                }
                twnrs[i].enabled = false;
            }

            //为面板添加独立的动画播放组件
            _playTwns = new Dictionary<TweenGroup, UIPlayTween>();
            // Both components live on the panel's own GameObject and are told apart only by the
            // tweenGroup assigned in the loop below.
            _playTwns.Add(TweenGroup.Enter, gameObject.AddComponent<UIPlayTween>());
            _playTwns.Add(TweenGroup.Exit, gameObject.AddComponent<UIPlayTween>());

            //子类添加元素
            OnInit();

            //初始化动画播放组件
            foreach (TweenGroup key in _playTwns.Keys)
            {
                UIPlayTween playTwn = _playTwns[key];
                playTwn.tweenTarget = gameObject;
                playTwn.includeChildren = true;
                playTwn.tweenGroup = (int)key;
                // Every play restarts the tweens from their beginning rather than continuing from
                // where a previous play stopped.
                playTwn.resetOnPlay = true;
            }

            //获取进入动画屏幕外位置
            TweenPosition[] ps = GetComponentsInChildren<TweenPosition>(true);
            // Children are searched including inactive ones. If several TweenPositions belong to
            // the Enter group, the last one found is kept.
            for (int i = 0; i < ps.Length; ++i)
            {
                if (ps[i].tweenGroup != (int)TweenGroup.Enter)
                {
                    continue;
                }
                _enterTwn = ps[i];
            }
        }

        /// <summary>
        /// 释放面板元素
        /// </summary>
        protected void UnInit()
        {
            // The hook and dictionary cleanup only run if Init ran. The reset of the references
            // and state below happens either way.
            if (_initDone)
            {
                //子类释放元素
                OnUnInit();

                _playTwns.Clear();
                _playTwns = null;

                _initDone = false;
            }

            Event = null;
            player = null;
            playerBackpack = null;
            state = State.None;
        }

        /// <summary>
        /// 执行进入动画前回调（播放停止、禁用上一子面板、确保面板已初始化）
        /// </summary>
        public void BeforeEnter()
        {
            // 切换场景时面板不应该有任何变动
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            if (!_initDone)
            {
                Init();
            }
            // Each new entry allows the Home-key return again. Subclasses can change it afterwards
            // in OnBeforeEnter.
            EnabledBackHome = true;

            //设置面板位置
            if (_enterTwn != null)
            {
                // Puts the panel itself at the enter tween's start position before it becomes
                // visible, so the enter animation starts off screen rather than jumping there.
                transform.localPosition = _enterTwn.from;
            }

            //子类方法
            OnBeforeEnter();
        }

        /// <summary>
        /// 执行进入动画
        /// </summary>
        public void Enter()
        {
            // 切换场景时面板不应该有任何变动
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            if (!_initDone)
            {
                Init();
            }
            // The panel is activated before the hook, so OnEnter runs with the panel active.
            SetActive(true);
            state = State.Entered;

            OnEnter();
        }

        /// <summary>
        /// 执行退出动画前回调（播放停止、处理装备卸下）
        /// </summary>
        public void BeforeExit()
        {
            // 切换场景时面板不应该有任何变动
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            if (!_initDone)
            {
                Init();
            }

            // The base implementation sets state to ReadyToExit, so overrides should call it to
            // keep state in step.
            OnBeforeExit();
        }

        /// <summary>
        /// 退出动画执行后
        /// </summary>
        public void Exit()
        {
            // 切换场景时面板不应该有任何变动
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            if (!_initDone)
            {
                Init();
            }
            // The panel is deactivated and marked Exited before the hook runs.
            SetActive(false);
            state = State.Exited;

            OnExit();
        }

        /// <summary>
        /// 播放动画组
        /// 动画组:
        /// TweenGroup.Enter，子面板进入父面板TweenGroup.Enter动画组；
        /// UI界面出现(不适用于子面板且不需要点击事件)相关元素动画组(Enter)；
        /// 
        /// TweenGroup.Exit，子面板退出父面板TweenGroup.Exit动画组；
        /// UI界面消失(不适用于子面板且不需要点击事件)相关元素动画组(Enter)
        /// 
        /// 注意事项
        /// 1、各动画组都是在子类对象进入和退出时各播放一次
        /// 2、若在同一子类脚本中为两种不同动画添加等价enum(int)TweenGroup将会导致动画播放冲突
        /// 该类型动画效果可以通过指向相同子节点的不同组件实现
        /// </summary>
        /// <param name="tweenGroup"></param>
        /// <param name="forward"></param>
        /// <param name="cb"></param>
        public void PlayTweenGroup(TweenGroup tweenGroup, bool forward = true, Action cb = null)
        {
            // Before Init has run, only groups added during Init are present. The default keys are
            // Enter and Exit.
            if (!_playTwns.ContainsKey(tweenGroup))
            {
                TitanUtil.Log.Warn("No 'UIPlayTween' component to play tween group {0}", tweenGroup);
                return;
            }

            UIPlayTween playTwn = _playTwns[tweenGroup];
            // The completion handler runs the caller's callback first and then clears
            // IsTweenGroupPlaying. The button blocking tied to that flag therefore stays on until
            // the callback has returned.
            EventDelegate.Add(playTwn.onFinished, () =>
            {
                if (cb != null)
                {
                    cb();
                }
                IsTweenGroupPlaying = false;
            }, true);//执行一次后删除回调

            // Set before Play so the flag is already true if the tween finishes within the call.
            IsTweenGroupPlaying = true;
            playTwn.Play(forward);
        }

        /// <summary>
        /// 停止播放动画组
        /// 重置动画
        /// </summary>
        /// <param name="tweenGroup"></param>
        protected void StopTweenGroup(TweenGroup tweenGroup)
        {
            if (!_playTwns.ContainsKey(tweenGroup))
            {
                TitanUtil.Log.Warn("No 'UIPlayTween' component to play tween group {0}", tweenGroup);
                return;
            }

            UIPlayTween playTwn = _playTwns[tweenGroup];
            // Without the true argument, GetComponentsInChildren returns only active tweens, so
            // inactive children in this group are not reset here.
            UITweener[] twns = playTwn.includeChildren ? GetComponentsInChildren<UITweener>() : GetComponents<UITweener>();
            for (int i = 0; i < twns.Length; ++i)
            {
                if (twns[i].tweenGroup != playTwn.tweenGroup)
                {
                    continue;
                }

                // Each tween is disabled before it is rewound, so it stays at its starting values
                // instead of playing on.
                twns[i].enabled = false;
                twns[i].ResetToBeginning();
            }
        }
        #endregion

        #region Protected
        protected virtual void OnInit() { }

        protected virtual void OnUnInit() { }

        /// <summary>
        /// The state change lives in the virtual hook rather than in BeforeEnter.
        /// </summary>
        protected virtual void OnBeforeEnter() { state = State.ReadyToEnter; }

        protected virtual void OnEnter() { }

        /// <summary>
        /// As with OnBeforeEnter, overrides must call the base to record ReadyToExit.
        /// </summary>
        protected virtual void OnBeforeExit() { state = State.ReadyToExit; }

        protected virtual void OnExit() { }

        protected virtual void OnBaseDestroy() { }
        #endregion

        #region Private
        #endregion

        #region Data
        /// <summary>
        /// 面板动画组，TweenGroup作为Key
        /// </summary>
        protected Dictionary<TweenGroup, UIPlayTween> _playTwns;

        /// <summary>
        /// 已经执行初始化
        /// </summary>
        protected bool _initDone = false;

        /// <summary>
        /// 子面板进入动画的起始位置
        /// </summary>
        private TweenPosition _enterTwn;

        /// <summary>
        /// Backing field for Event. Use the property so the dispatcher is created on demand.
        /// </summary>
        private EventDispatcher<PanelBackpackEvent> _event;

        #endregion
    }
}
