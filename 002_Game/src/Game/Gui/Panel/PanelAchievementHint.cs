/*
 * Shows a short achievement notice: ShowHint sets the label from a message ID and an achievement
 * name, then plays the fly-in tween. About 0.1 seconds after the tween ends, the panel sends code
 * 1 through its dispatcher. Init runs on the first enable, creates one UIPlayTween per TweenGroup
 * value itself, and calls SetActive(false) on the panel.
 */
using System;
using System.Collections.Generic;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Gui.Component;
using TitanUtil;
using UnityEngine;

namespace Game.Gui.Panel {

public sealed class PanelAchievementHintEvent : EventBase {
}

public class PanelAchievementHint : PanelBase {

    private enum TweenGroup {
        FlyIn = 1,
    }

    public Game.Core.Event.EventDispatcher<PanelAchievementHintEvent> Event { get; private set; }

    [SerializeField]
    private UILabel _message;

    private Dictionary<TweenGroup, UIPlayTween> _uiPlayTweens;
    private bool _isInit;

    protected override void OnPanelAwake() {

        _isInit = false;

        Event = new EventDispatcher<PanelAchievementHintEvent>();
    }

    protected override void OnPanelStart() {

    }

    protected override void OnPanelUpdate() {

    }

    protected override void OnPanelEnable() {

        Init();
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
    /// The follow-up is called by method name through Unity's Invoke, so renaming
    /// OnPlayTweenFinished stops event 1 from ever firing, and no compile error points to it.
    /// </summary>
    public void ShowHint(int sysMsgID, string achvName) {

        object[] sysMsgObjs = new object[1] { achvName };
        ChangeUILabelText(_message, sysMsgID, sysMsgObjs);

        Action cb = delegate {
            this.Invoke("OnPlayTweenFinished", 0.1f);
        };
        
        PlayTweenGroup(TweenGroup.FlyIn, true, cb);
    }


    private void Init() {

        if (_isInit) {
            return;
        }

        UITweener[] tweeners = GetComponentsInChildren<UITweener>();
        for (int i = 0; i < tweeners.Length; ++i) {
            // Only tweeners whose group is a defined TweenGroup are disabled; tweeners in other
            // groups keep their enabled state.
            if (Enum.IsDefined(typeof(TweenGroup), tweeners[i].tweenGroup)) {
                tweeners[i].enabled = false;
            }
        }

        _uiPlayTweens = new Dictionary<TweenGroup, UIPlayTween>();
        foreach (TweenGroup group in Enum.GetValues(typeof(TweenGroup))) {
            // The play components are created here rather than read from the object, one per enum
            // value, so adding a group needs only a new enum member.
            _uiPlayTweens.Add(group, gameObject.AddComponent<UIPlayTween>());
        }

        foreach (TweenGroup group in _uiPlayTweens.Keys) {
            UIPlayTween uiPlayTween = _uiPlayTweens[group];
            uiPlayTween.includeChildren = true;
            uiPlayTween.tweenGroup = (int)group;
            uiPlayTween.resetOnPlay = true;
        }

        SetActive(false);

        _isInit = true;
    }

    private void UnInit() {

        Event = null;

        if (_uiPlayTweens != null) {
            _uiPlayTweens.Clear();
            _uiPlayTweens = null;
        }
    }

    private void PlayTweenGroup(TweenGroup group, bool forward, Action cb) {

        if (!_uiPlayTweens.ContainsKey(group)) {
            Log.Warn("Unknown tween group to play {0}", group);
            return;
        }

        // play tween
        UIPlayTween uiPlayTween = _uiPlayTweens[group];
        EventDelegate.Add(uiPlayTween.onFinished, delegate {

            // call onFinished function
            if (cb != null) {
                cb();
            }
        }, true);
        uiPlayTween.Play(forward);
    }
        
    private void ChangeUILabelText(UILabel uiLabel, int sysMsgID, object[] sysMsgObjs) {

        UILabelString uiLabelString = uiLabel.gameObject.GetAddComponent<UILabelString>();

        if (uiLabelString == null) {
            Log.Warn("Get null UILabelString compenent");
            return;
        }

        // An ID of 0 clears the label and returns without setting any message.
        if (sysMsgID == 0) {
            uiLabelString.ClearText();
            return;
        }

        if (sysMsgObjs == null) {
            sysMsgObjs = new object[1] { uiLabel.text }; 
        }

        uiLabelString.SetNewIdAndChangeText(sysMsgID, sysMsgObjs);
    }

    /// <summary>
    /// Reached only through the delayed Invoke in ShowHint.
    /// </summary>
    private void OnPlayTweenFinished() {
        
        Event.Dispatch(1, new PanelAchievementHintEvent());
    }
}

}
