/*
 * Drives a three-tier VIP screen. PanelVip holds one VipValueUI per tier, indexed by tier id minus
 * one. Callers fill each tier through SetVipData, SetLifeTime and SetBuyStatus. Each VipValueUI
 * formats its own labels from design tables and reports its enter-button clicks back with its
 * tier. PanelVip turns user actions into numbered PanelVipEvent dispatches on Event: 1 for
 * leaving, 2 with the tier as Value for an enter button, and 3 for the store button. OnPanelAwake
 * creates Event, wires the tiers and buttons and collects the tweens by group, so it must run
 * before any click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Form;
using Game.Core.Gui;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play.Attrs;
using TitanUtil;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Payload for PanelVip's dispatches. In this file Value is set only for the tier-button event,
    /// where it carries a PanelVip.vipLevel.
    /// </summary>
    public sealed class PanelVipEvent : EventBase
    {
        private object _value;
        public PanelVipEvent()
        {
        }
        public PanelVipEvent(object value)
        {
            _value = value;
        }
        public object Value
        {
            get
            {
                return _value;
            }
        }
    }


    /// <summary>
    /// Per-tier view, assigned in the inspector for each element of PanelVip._vipValueUI.
    /// SetVipLevel has to be called before clicks so the button reports the right tier.
    /// </summary>
    [System.Serializable]
    public class VipValueUI
    {
        public delegate void OnClickBtn(PanelVip.vipLevel level);
        public OnClickBtn onClickBtn;

        [SerializeField]
        public UILabel _lifetime;
        [SerializeField]
        public UILabel _context1;
        [SerializeField]
        public UILabel _context2;

        [SerializeField]
        public UIButton _enterBtn;

        [SerializeField]
        public GameObject _enterLblBefore;
        [SerializeField]
        public GameObject _enterLblAfter;

        private long lifetime;

        //context1 info
        private int schedule_quota;
        private int token;
        private int mission_poke;

        //context2 info
        private string item1;
        private string item2;
        private int item_num1;
        private int item_num2;

        private SysMsgDesignTable _sysMsgTable;

        private PanelVip.vipLevel _level;

        public void SetVipLevel(PanelVip.vipLevel level)
        {
            _level = level;
            // Hooks the NGUI button to ClickEnterBtn, which passes _level to onClickBtn.
            EventDelegate.Add(_enterBtn.onClick, ClickEnterBtn);
        }

        /// <summary>
        /// Each description label's current text serves as the format string. _context1 receives
        /// the weekly quota, token and poke counts, and _context2 receives the two item names and
        /// counts. Since the text is overwritten, only the first call per label has placeholders to
        /// fill.
        /// </summary>
        public void SetVipInfo(VipDesignData vipdata)
        {
            schedule_quota = vipdata.week;
            token = vipdata.token;
            mission_poke = vipdata.poke;

            var itemTbl = DesignTableManager.Instance.GetDesignTable<ItemDesignTable>();
            // An item id of 0 or below leaves the name at its previous value, which is null on
            // first use; string.Format renders null as empty.
            if(vipdata.item1 > 0)
            {
            ItemDesignData item1Data = itemTbl.GetDesignData(vipdata.item1);
            item1 = item1Data.name;
            }
            item_num1 = vipdata.item_num1;
            if(vipdata.item2 > 0)
            {
            ItemDesignData item2Data = itemTbl.GetDesignData(vipdata.item2);
            item2 = item2Data.name;
            }
            item_num2 = vipdata.item_num2;

            _context1.text = string.Format(_context1.text, schedule_quota, token, mission_poke);
            _context2.text = string.Format(_context2.text, item1, item_num1, item2, item_num2);
        }

        /// <summary>
        /// A lifetime of 0 shows message row 1655 and the "before" enter label. A positive lifetime
        /// formats message row 1656 with the lifetime plus a unit suffix and shows the "after"
        /// label. A negative lifetime changes nothing.
        /// </summary>
        public void SetTime(int idx, long lifetime, int unit)
        {
            this.lifetime = lifetime;

            _sysMsgTable = DesignTableManager.Instance.GetDesignTable<SysMsgDesignTable>();

            if(this.lifetime == 0)
            {
            SysMsgDesignData item1Data = _sysMsgTable.GetDesignData(1655);
            _lifetime.text = item1Data.text;

            _enterLblBefore.SetActive(true);
            _enterLblAfter.SetActive(false);

            }
            else if(this.lifetime > 0)
            {
            SysMsgDesignData item1Data = _sysMsgTable.GetDesignData(1656);

            // A unit outside 0 to 3 leaves _lifetime's text unchanged, but the labels below are
            // still switched.
            if(unit == 0)//天
            {
            _lifetime.text = string.Format(item1Data.text+"日", lifetime);
            }
            else if(unit == 1)//時
            {
            _lifetime.text = string.Format(item1Data.text+"時", lifetime);
            }
            else if(unit == 2)//分
            {
            _lifetime.text = string.Format(item1Data.text+"分", lifetime);
            }
            else if(unit == 3)//秒
            {
            _lifetime.text = string.Format(item1Data.text+"秒", lifetime);
            }

            _enterLblBefore.SetActive(false);
            _enterLblAfter.SetActive(true);

            }
        }

        private void ClickEnterBtn()
        {
            if(onClickBtn != null)
            {
                onClickBtn(_level);
            }
        }
    }

    public class PanelVip : PanelBase
    {
        [SerializeField]
        private UIButton _askBtn;
        [SerializeField]
        private GameObject _askBg;
        [SerializeField]
        private UIButton _backBtn;

        /// <summary>
        /// Three tier slots, indexed as tier id minus one, so ids run from 1 to 3. Tier 3 (slot 2)
        /// also controls the store message and the store button.
        /// </summary>
        [SerializeField]
        private VipValueUI[] _vipValueUI = new VipValueUI[3];

        [SerializeField]
        private UILabel _vipStoreMsg;
        [SerializeField]
        private UIButton _vipStoreBtn;
        private int _vipID;
        
        private ItemDesignTable _itemTbl;
        private VipDesignTable  _vipTbl;

        /// <summary>
        /// Values match the array slots: OnPanelAwake gives slot i the value (vipLevel)i.
        /// </summary>
        public enum vipLevel
        {
            Vip1 = 0,
            Vip2 = 1,
            Vip3 = 2
        }

        /// <summary>
        /// UIPlayTween group numbers. Group 1 plays on enable; group 2 plays when leaving, and its
        /// finish dispatches event 1.
        /// </summary>
        private readonly int tweensPlayEnter = 1;
        private readonly int tweensPlayExit = 2;

        private Dictionary<int, UIPlayTween> _uiTweens;

        public EventDispatcher<PanelVipEvent> Event
        {
            get;
            private set;
        }

        public bool IsSetVipComplete
        {
            get;
            private set;
        }

        /// <summary>
        /// vipdata.id selects the slot, so id 1 fills _vipValueUI[0]; ids must be between 1 and 3.
        /// </summary>
        public void SetVipData(VipDesignData vipdata)
        {
            _vipValueUI[vipdata.id-1].SetVipInfo(vipdata);
        }

        /// <summary>
        /// An expire above zero shows the "after" label and, for tier 3, replaces the store message
        /// with the store button. An expire of 0 does the reverse, and negative values change
        /// nothing. For example, SetBuyStatus(3, 0) shows slot 2's "before" label and _vipStoreMsg.
        /// </summary>
        public void SetBuyStatus(int idx, long expire)
        {
            if(expire > 0)
            {
                _vipValueUI[idx-1]._enterLblBefore.SetActive(false);
                _vipValueUI[idx-1]._enterLblAfter.SetActive(true);

                if(idx == 3)
                {
                    _vipStoreMsg.gameObject.SetActive(false);
                    _vipStoreBtn.gameObject.SetActive(true);
                }
            }
            else if(expire == 0)
            {
                _vipValueUI[idx-1]._enterLblBefore.SetActive(true);
                _vipValueUI[idx-1]._enterLblAfter.SetActive(false);

                if(idx == 3)
                {
                    _vipStoreMsg.gameObject.SetActive(true);
                    _vipStoreBtn.gameObject.SetActive(false);
                }
            }
        }

        public void SetLifeTime(int idx, long lifetime, int unit)
        {
            _vipValueUI[idx-1].SetTime(idx, lifetime, unit);
        }

        protected override void OnPanelAwake()
        {
            Event = new EventDispatcher<PanelVipEvent>();

            InitUiTweens();

            for(var i = 0; i<_vipValueUI.Length; i++)
            {
                _vipValueUI[i].SetVipLevel((vipLevel) i);
                _vipValueUI[i].onClickBtn = OnClickEnterBtn;
            }

            if (_vipStoreBtn != null)
            {
                UJUIEventListener.Get(_vipStoreBtn.gameObject).onClick = OnClickStoreBtn;
            }

            if (_askBtn != null)
            {
                UJUIEventListener.Get(_askBtn.gameObject).onClick = OnClickAskBtn;
            }

            if (_askBg != null)
            {
                UJUIEventListener.Get(_askBg.gameObject).onClick = OnClickAskBg;
            }

            EventDelegate.Add(_backBtn.onClick, Home);
        }

        protected override void OnPanelStart()
        {
        }

        protected override void OnPanelUpdate()
        {
        }

        /// <summary>
        /// Every enable closes the help overlay and hides the store button. A SetBuyStatus(3, ...)
        /// call made before enabling is therefore overridden here.
        /// </summary>
        protected override void OnPanelEnable()
        {
            _askBg.gameObject.SetActive(false);

            _vipStoreBtn.gameObject.SetActive(false);
            
            // The implicit bool check on the UIPlayTween is false for a destroyed component, which
            // skips the play.
            if(_uiTweens[tweensPlayEnter])
                _uiTweens[tweensPlayEnter].Play(true);
        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelDestroy()
        {
            Event = null;
        }

        /// <summary>
        /// Keys tweens by tweenGroup and keeps the first component found for each group.
        /// resetOnPlay and resetIfDisabled make every play start from the beginning. The false
        /// argument makes the exit tween's onFinished handler persistent, so it fires on every
        /// completion.
        /// </summary>
        private void InitUiTweens()
        {
            _uiTweens = new Dictionary<int, UIPlayTween>();
            foreach (var tween in this.gameObject.GetComponents<UIPlayTween>())
            {
                if (_uiTweens.ContainsKey(tween.tweenGroup))
                {
                    Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", tween.tweenGroup);
                    continue;
                }
                tween.resetOnPlay = true;
                tween.resetIfDisabled = true;
                _uiTweens[tween.tweenGroup] = tween;
            }
            EventDelegate.Add(_uiTweens[tweensPlayExit].onFinished, () =>{
                HomeOnFinished();
            }, false);
        }

        /// <summary>
        /// Plays the exit tween and locks key input through SceneGlobal before dispatching event 1.
        /// </summary>
        public void Home()
        {         
            if (_uiTweens[tweensPlayExit])
                _uiTweens[tweensPlayExit].Play(true);

			SceneGlobal.Instance.InputKey.Lock = true;
            
            Event.Dispatch(1, new PanelVipEvent());
        }

        private void HomeOnFinished()
        {           
            Event.Dispatch(1, new PanelVipEvent());
        }

        /// <summary>
        /// The help overlay opens from _askBtn and closes on any click on the overlay itself.
        /// </summary>
        private void OnClickAskBtn(GameObject go)
        {
            _askBg.gameObject.SetActive(true);
        }

        private void OnClickAskBg(GameObject go)
        {
            _askBg.gameObject.SetActive(false);
        }

        /// <summary>
        /// Receives the tier from VipValueUI and sends it as the event's Value with code 2.
        /// </summary>
        private void OnClickEnterBtn(vipLevel level)
        {            
            Event.Dispatch(2, new PanelVipEvent(level));
        }

        /// <summary>
        /// The store button is only visible after SetBuyStatus marked tier 3 as bought.
        /// </summary>
        void OnClickStoreBtn(GameObject go)
        {
            Event.Dispatch(3, new PanelVipEvent());
        }
    }
}
