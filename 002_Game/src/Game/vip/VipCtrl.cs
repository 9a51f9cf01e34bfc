/*
 * Drives the VIP screen: opening it loads the panel under the anchor, wires the back, enter and
 * store buttons, fills three VIP levels, and requests each level's remaining seconds from the
 * server. A one-second repeating timer then counts those seconds down in _status and refreshes the
 * panel. Buying goes through a gem balance check, a confirmation notice and a buy request, and the
 * reply restarts the timer. The store button hands control to the shop and reloads this screen
 * when the shop is done. IsDone and IsOpened report finishing and opening through doneCb and
 * openedCb.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using Game;
using Game.Core;
using Game.Core.Event;
using Game.Common;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Play;
using Game.Play.Shop;
using Game.Play.Currency;
using Game.Play.Vip;
using Game.Form.Row;
using Game.Form.Table;
using Game.Shop;
using Game.Scene;
using Game.Gui.Panel;
using Game.Core.Form;
using Game.Scene.Global;
using Game.Core.Gui.Panel;
using Game.Core.Model.Character;

namespace Game.vip
{
    /// <summary>
    /// Event payload for VipCtrl.Event; VipCtrl sends the strings "start_menu" and "backpack"
    /// through Value, both with event type 1.
    /// </summary>
    public sealed class VipCtrlEvent : EventBase
    {
        private object _value;

        public VipCtrlEvent()
        {
        }

        public VipCtrlEvent(object value)
        {
            this._value = value;
        }

        /// <summary>
        /// Null when the event is built with the parameterless constructor.
        /// </summary>
        public object Value
        {
            get { return this._value; }
        }
    }
}

namespace Game.vip
{
    public class VipCtrl : MonoBehaviour
    {
        public delegate void VipCtrlIsDone();
        /// <summary>
        /// Invoked after IsDone turns true and the game object has been deactivated.
        /// </summary>
        public VipCtrlIsDone doneCb;
		public delegate void VipCtrlIsOpened();
        /// <summary>
        /// Invoked when IsOpened turns true, which LoadPanel does once the panel reports
        /// IsSetVipComplete.
        /// </summary>
        public VipCtrlIsOpened openedCb;

        public EventDispatcher<VipCtrlEvent> Event { get; private set; }

        public bool IsDone
        {
            get { return this._isDone; }
            // Acts only on a change. Turning true first hides the game object, which runs
            // OnDisable and unhooks the panel buttons, and then invokes doneCb. OnEnable resets it
            // to false so a reopened screen can finish again.
            private set
            {
                if (this._isDone != value)
                {
                    this._isDone = value;
                    if (this._isDone)
                    {
                        this.gameObject.SetActive(false);
                        if(doneCb != null)
                        {
                            doneCb();
                        }
                    }
                }
            }
        }
		
		public bool IsOpened
        {
            get { return this._isOpened; }
            // Fires openedCb only on a change from false to true; OnEnable resets the value to
            // false on every activation.
            private set
            {
                if (this._isOpened != value)
                {
                    this._isOpened = value;
                    if (this._isOpened) 
                    {
		                if(openedCb != null)
	                    {
	                        openedCb();
	                    }
					}
                }
            }
        }
		
		
        /// <summary>
        /// Must be set through SetAnchor before OpenVip, because LoadPanel casts it to
        /// MonoBehaviour and uses its transform as the panel parent.
        /// </summary>
        private UIAnchor _anchor;
        private CharCtrl _cc;
        private ShopCtrl _sc;
        private bool _isDone;
        private bool _isOpened;
        
        private Player _player;
        private SysMsgDesignData _vipName;
        private SysMsgDesignTable _sysMsgTable;
        

		/// <summary>
		/// Records which request ran last: 1 after a status request and 2 after a buy request.
		/// WaitStatusReq and WaitBuyReq read it to decide which of them starts the countdown timer.
		/// </summary>
		int _flag=1;
		
        /// <summary>
        /// Activation must come first: Unity cannot start a coroutine on an inactive object, and
        /// OnEnable clears IsDone and IsOpened before LoadPanel runs.
        /// </summary>
        public void OpenVip()
        {
            this.gameObject.SetActive(true);
            StartCoroutine(LoadPanel());
        }

        public void SetAnchor(UIAnchor anchor)
        {
            this._anchor = anchor;
        }
        
        private void Awake()
        {
            // Event stays null until Awake runs.
            this.Event = new EventDispatcher<VipCtrlEvent>();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {


        }

        void OnEnable()
        {
            this.IsDone = false;
            this.IsOpened = false;
        }

        void OnDisable()
        {

            // Skips the panel lookup while the game runtime is shutting down.
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            PanelVip panelVip = SingletonBase<PanelManager>.Instance.GetPanel("panel_vip") as PanelVip;
            // Undoes the three AddListener calls in LoadPanel; each LoadPanel run adds them again.
            panelVip.Event.RemoveListener(PanelVipEventType.CLICK_BACK_BTN, this.OnClickBackBtn);
            panelVip.Event.RemoveListener(PanelVipEventType.CLICK_ENTER_BTN, this.OnClickEnterBtn);
            panelVip.Event.RemoveListener(PanelVipEventType.CLICK_STORE_BTN, this.OnClickStoreBtn);
			// Stops the countdown. Unity finds the method by this name string, so renaming
			// updateTime means changing this call and both InvokeRepeating calls as well.
			CancelInvoke("updateTime");
        }

        // Clean up these reference
        void OnDestroy()
        {
            this._player = null;
            this._sysMsgTable = null;
        }

        void InitPanelVipData()
        {
            // VIP levels are numbered 1 to 3, so index i becomes level i + 1.
            for (int i = 0; i < 3; i++)
            {
                int vipID = i + 1;
                ShowVipData(vipID);
            }
        }

        /// <summary>
        /// Looks up the design row for one level and passes it to the panel; LoadPanel later waits
        /// for the panel's IsSetVipComplete.
        /// </summary>
        void ShowVipData(int vipID)
        {
            VipDesignTable vipTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<VipDesignTable>();
            VipDesignData vipData = vipTable.GetDesignData(vipID);
            PanelVip panelVip = SingletonBase<PanelManager>.Instance.GetPanel("panel_vip") as PanelVip;
            panelVip.SetVipData(vipData);
        }

        /// <summary>
        /// Shows a remaining time in the largest unit it reaches, truncated, for the 1-based level
        /// idx. For example, 90061 seconds gives 1 in mode 0 (days), 7200 gives 2 in mode 1
        /// (hours), 150 gives 2 in mode 2 (minutes), and 59 gives 59 in mode 3 (seconds).
        /// </summary>
        void SetLifeTime(int idx, long lifeTime)
        {
            int dayToSecs = 24 * 60 * 60;
            int hourToSecs = 60 * 60;
            int minToSecs = 60;
            long timeNum = lifeTime;
            int timeMode = 0; //0: day, 1: Hour, 2:Minute, 3: Second
            if (lifeTime >= dayToSecs)
            {
                // lifeTime is cast to int before dividing, so the result holds only for lifetimes
                // within int range.
                timeNum = (int)lifeTime / dayToSecs;
                timeMode = 0;
            }
            else if (lifeTime < dayToSecs && lifeTime >= hourToSecs)
            {
                timeNum = (int)lifeTime / hourToSecs;
                timeMode = 1;
            }
            else if (lifeTime < hourToSecs && lifeTime >= minToSecs)
            {
                timeNum = (int)lifeTime / minToSecs;
                timeMode = 2;
            }
            else if (lifeTime < minToSecs)
            {
                // For a lifeTime below 60 that is not negative, the remainder equals lifeTime
                // itself.
                timeNum = (int)lifeTime % minToSecs;
                timeMode = 3;
            }
            PanelVip panelVip = SingletonBase<PanelManager>.Instance.GetPanel("panel_vip") as PanelVip;
            panelVip.SetLifeTime(idx, timeNum, timeMode);
        }
        
        /// <summary>
        /// Remaining seconds for each VIP level, indexed by level minus 1. WaitStatusReq and
        /// WaitBuyReq fill it, and updateTime decrements it.
        /// </summary>
        long[] _status = new long[3];
        /// <summary>
        /// Runs every second through InvokeRepeating. A level with time left loses one second and
        /// its display is refreshed. A level at exactly zero, including one that has just reached
        /// zero, has its buy status set to 0 on every tick.
        /// </summary>
        void updateTime()
        {
            PanelVip panelVip = SingletonBase<PanelManager>.Instance.GetPanel("panel_vip") as PanelVip;
            for (int i = 0; i < _status.Length; i++)
            {
                if (_status[i] > 0)
                {
                    _status[i] = _status[i] - 1;
                    SetLifeTime(i + 1, _status[i]);
                }
                if (_status[i] == 0)
                {
                    panelVip.SetBuyStatus(i + 1, _status[i]);
                }
            }
        }



        /// <summary>
        /// e.Value is a zero-based level index, so 0 selects level 1. The gem price comes from the
        /// level's curr_num. The name shown in the confirmation is a system message chosen by level
        /// from _sysMsgTable, which LoadPanel sets before adding this listener. For a level outside
        /// 1 to 3, _vipName keeps its previous value.
        /// </summary>
        private void OnClickEnterBtn(PanelVipEvent e)
        {
            int viplevel = (int)e.Value + 1;

            VipDesignTable vipTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<VipDesignTable>();
            VipDesignData vipData = vipTable.GetDesignData(viplevel);
            long vipGem = vipData.curr_num;
            if (viplevel == 1)
            {
               _vipName = _sysMsgTable.GetDesignData(1652);                
            }
            else if (viplevel == 2)
            {
               _vipName = _sysMsgTable.GetDesignData(1653);  
            }
            else if (viplevel == 3)
            {
                _vipName  = _sysMsgTable.GetDesignData(1654); 
            }



            // Runs after the gem balance check. With enough gems it asks for confirmation, showing
            // the price and the level name, and only on confirm does it send the buy request, set
            // _flag to 2 and wait for the reply. Otherwise it shows the not-enough-gems message.
            Action<bool, object[]> ensureEnoughAciton = (enough, args) =>
                {
                    if (enough)
                    {
						SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.BuyMsgGem, () =>
                        {
				            VipBuyReq req = SingletonBase<Player>.Instance.PlayerVip.SendBuyReq(viplevel);
				            _flag = 2;
                            StartCoroutine(WaitBuyReq(req));
                        }, null, vipGem, _vipName.text);
                    }
                    else
                    {
                        SingletonBase<SceneGlobal>.Instance.Currency.ShowNotEnoughMsg(CurrencyType.Gem);
                    }
                };
            // Checks the gem balance against the level price and passes the result to
            // ensureEnoughAciton.
            SingletonBase<SceneGlobal>.Instance.Currency.EnsureBalance(CurrencyType.Gem, (long)vipGem, ensureEnoughAciton);
            return;
        }
		
        /// <summary>
        /// Opens the VIP shop only from the home scene. e is never read, which lets
        /// CheckBackpackIsFull call this again with null after space is made. When equipment
        /// storage is full, the method stops here and leaves the prompt to CheckBackpackIsFull.
        /// </summary>
        private void OnClickStoreBtn(PanelVipEvent e)
        {			
			PanelVip panelvip= SingletonBase<PanelManager>.Instance.GetPanel<PanelVip>(PanelNameDefine.PANEL_VIP);
			SceneBase curScene = SingletonBase<SceneManager>.Instance.CurScene;
            ShopId shopid =ShopId.Vip;
            SceneHome sh = curScene as SceneHome;
            SceneHome shc = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
            if (sh != null && shc != null)
            {
                if (CheckBackpackIsFull())
                {
                    return;
                }
                
				this._sc = sh.GetShopCtrl();

                this._cc = shc.GetCharCtrl();

				this._sc.OpenShop(shopid, this._cc);
                // When the shop finishes, the character controller is reset and this screen is
                // reactivated and reloaded. The reload adds the panel listeners again and sends a
                // new status request.
                this._sc.doneCb = () =>
                {
                    shc.ResetCharCtrl();

                    this.gameObject.SetActive(true);
    				StartCoroutine(LoadPanel());
					
                };
                // Hiding this object when the shop opens runs OnDisable, which removes the panel
                // listeners and cancels the countdown.
                this._sc.openedCb = () =>
                {
                    this.gameObject.SetActive(false);
                    panelvip.gameObject.SetActive(false);
				};
            }
            
            
        }

        /// <summary>
        /// Sends event type 1 with "start_menu", then finishes the screen: IsDone hides it and
        /// invokes doneCb. Input is unlocked only if it was locked.
        /// </summary>
        private void OnClickBackBtn(PanelVipEvent e)
        {
            this.Event.Dispatch(1, new VipCtrlEvent("start_menu"));
            this.IsDone = true;
            if (SingletonBase<SceneGlobal>.Instance.InputKey.Lock)
            {
                SingletonBase<SceneGlobal>.Instance.InputKey.Lock = false;
            }
            return;
        }
        /// <summary>
        /// When equipment storage is full, shows the expand-space prompt and returns true so the
        /// caller stops. The answer arrives later in the callback: GoBackpack leaves for the
        /// backpack through event type 1 with "backpack", Ok retries the store button, which checks
        /// fullness again, and Cancel does nothing.
        /// </summary>
        private bool CheckBackpackIsFull()
        {
                //增加背包容量的提示
                Action<SceneGlobalBackpack.EnsureSpaceResult, object[]> ensureAction = (status, args) =>
                {
                    if (status == SceneGlobalBackpack.EnsureSpaceResult.GoBackpack)
                    {
                        this.Event.Dispatch(1,new VipCtrlEvent("backpack"));
                        this.IsDone = true;
                    }
                    else if (status == SceneGlobalBackpack.EnsureSpaceResult.Ok)
                    {
                        OnClickStoreBtn(null);
                    }
                    else if (status == SceneGlobalBackpack.EnsureSpaceResult.Cancel)
                    {
                        return;
                    }

                };
                if (SingletonBase<Player>.Instance.PlayerBackpack.EquipmentIsFull())
                {
                    //打开背包增加背包容量提示
                    SingletonBase<SceneGlobal>.Instance.Backpack.EnsureSpace(ensureAction);
                    return true;
                }
	            return false;
        }

        /// <summary>
        /// Order matters here. The player and message table are cached before the listeners that
        /// need them are added, and the listeners are added only after the panel has finished
        /// loading.
        /// </summary>
        private IEnumerator LoadPanel()
        {
            this._player = SingletonBase<Player>.Instance;
            this._sysMsgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();

            LoadPanelRequest preq = SingletonBase<PanelManager>.Instance.LoadPanel(PanelNameDefine.PANEL_VIP, (this._anchor as MonoBehaviour).transform);
            while (!preq.IsDone)
            {
                yield return null;
            }

            PanelVip panelVip = SingletonBase<PanelManager>.Instance.GetPanel<PanelVip>(PanelNameDefine.PANEL_VIP);
            panelVip.Event.AddListener(PanelVipEventType.CLICK_BACK_BTN, this.OnClickBackBtn);
            panelVip.Event.AddListener(PanelVipEventType.CLICK_ENTER_BTN, this.OnClickEnterBtn);
            panelVip.Event.AddListener(PanelVipEventType.CLICK_STORE_BTN, this.OnClickStoreBtn);

            panelVip.SetActive(true);
            
            // _flag is set to 1 right after the status request, so WaitStatusReq starts the timer
            // unless a buy request sets it to 2 in between.
            VipStatusReq req = this._player.PlayerVip.SendStatusReq();
			_flag=1;
            StartCoroutine(WaitStatusReq(req));

            this.InitPanelVipData();
            
            // IsOpened, and with it openedCb, waits until the panel reports that all level data is
            // set.
            while (!panelVip.IsSetVipComplete)
            {
                yield return null;
            }
			
            this.IsOpened = true;
             
            
        }

        /// <summary>
        /// A timeout goes to the global timeout handler, and any other error is only logged. Both
        /// end the coroutine without updating the panel or starting the timer.
        /// </summary>
        private IEnumerator WaitStatusReq(VipStatusReq req)
        {
            while (!req.IsDone)
            {
                yield return null;
            }
            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
            if (req.Error != null)
            {
                TitanUtil.Log.Error("{0}", req.Error);
                yield break;
            }
            
            
			//response status輸出不足三項時，自行補齊，讓buyStatus不會是null
			if( req.status.Count<3 )
			{
				// A missing level counts as 0 remaining seconds, so the panel receives a status
				// for each of levels 1 to 3.
				if( req.status.ContainsKey(1) == false ) req.status.Add(1, 0);
				if( req.status.ContainsKey(2) == false ) req.status.Add(2, 0);
				if( req.status.ContainsKey(3) == false ) req.status.Add(3, 0);
				
			}
            PanelVip panelVip = SingletonBase<PanelManager>.Instance.GetPanel<PanelVip>(PanelNameDefine.PANEL_VIP);
            foreach (var i in req.status)
            {
                int id = i.Key;
                long expire = i.Value;
                panelVip.SetBuyStatus(id, expire);
                // Keys index _status as level minus 1, so only keys 1 to 3 fit in its three slots.
                _status[id - 1] = expire;
            }
            if (_flag == 1)
            {
                // The timer starts at once and repeats every second; it is skipped when a buy
                // request has taken it over.
                InvokeRepeating("updateTime", 0f, 1.0f);
            }
        }

        /// <summary>
        /// On success, the bought level's status and remaining seconds are stored. The timer is
        /// then cancelled and restarted, so only one repeating countdown runs.
        /// </summary>
        private IEnumerator WaitBuyReq(VipBuyReq req)
        {
            while (!req.IsDone)
            {
                yield return null;
            }
            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            if (req.Error != null)
            {
                TitanUtil.Log.Error("{0}", req.Error);
				// Error number 52 also shows the InLimitList notice.
				if(req.Error.No == 52)
				{
					SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.InLimitList);
				}
                yield break;
            }

    
            PanelVip panelVip = SingletonBase<PanelManager>.Instance.GetPanel<PanelVip>(PanelNameDefine.PANEL_VIP);
            panelVip.SetBuyStatus(req.level, req.expire);
            _status[req.level - 1] = req.expire;
			if(_flag == 2)
			{
				CancelInvoke("updateTime");
				InvokeRepeating("updateTime", 0f, 1.0f);
			}    
           

         }
 
    }
}
