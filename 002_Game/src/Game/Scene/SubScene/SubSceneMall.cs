/*
 * Runs the mall sub-scene inside the home scene. Each time it is enabled it loads the store panel,
 * moves the home character model into that panel, and subscribes to panel, shop and schedule
 * events; disabling it unsubscribes them and hides the panel. A successful gacha reply hides the
 * mall and shows a gacha scene, which is loaded as a prefab the first time and reused after that;
 * closing the gacha restores the mall. Navigation handlers dispatch JumpSubScene with a target
 * name and set IsDone. OnSceneAwake must fill the design tables before it loads the gacha and home
 * music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Core.Scene;
using Game.Core.Common;
using Game.Gui.Panel;
using Game.Shop;
using Game.Core.Gui.Panel;
using Game.Core.Event;
using Game.Core.Asset;
using Game.Core.Extension;
using Game.Play.Shop;
using Game.Core.Audio;
using Game.Form.Table;
using Game.Form.Row;
using Game.Common;
using Game.Play;
using Game.Core.Form;
using Game.Play.Schedule;
using Game.Map;
using Game.Core.Model.Character;

namespace Game.Scene.SubScene{
	/// <summary>
	/// OnSceneEnabled and InitUI call GetCharCtrl on the current scene cast to SceneHome, so that
	/// scene must be a SceneHome whenever the mall is enabled or its panel finishes loading.
	/// </summary>
	public class SubSceneMall : SceneBase {
		#region [ 唯讀參數與成員 ]
		// 購物場景，Inspector 成員
		[SerializeField] private Transform centerAnchor = null;
		/// <summary>
		/// Handed to GachaScript.BalloonExplodeSound each time the gacha prefab is instantiated in
		/// OnGachaLoaded.
		/// </summary>
		[SerializeField] private AudioClip _audioBalloonExplode;  // Gacha氣球消失音效

		// 宣告
		private PanelStore _panelMall = null;
		/// <summary>
		/// Set once in InitSingleton during awake and cleared in OnSceneDestroy; AddEvent and
		/// RemoveEvent skip the shop and schedule listeners when it tests false.
		/// </summary>
		private Player _player = null;
		/// <summary>
		/// Becomes true after the first panel_mall load, after which the cached _panelMall is
		/// reused; InitUI and AddEvent still run on every load.
		/// </summary>
		private bool _initDone = false;
		/// <summary>
		/// Refreshed from the SceneHome on every enable and in InitUI, so a value set through the
		/// CharCtrl setter lasts only until the next refresh.
		/// </summary>
		private CharCtrl _charCtrl = null;

		// Gacha
		private PanelGacha _panelGacha = null;
		/// <summary>
		/// Instantiated once in OnGachaLoaded; OpenGacha uses its presence to choose between
		/// loading the prefab and reactivating this instance.
		/// </summary>
		private GameObject _sceneGacha = null;
		private GameObject _sceneLight = null;
		/// <summary>
		/// Taken from the gacha instance; SetScriptPanel polls until this is set.
		/// </summary>
		private GachaScript _gachaScript = null;
		/// <summary>
		/// Injected through the setter and toggled opposite to the gacha scene; OpenGacha,
		/// CloseGacha and GachaTurnBackpack call SetActive on it directly, so it must be set before
		/// any gacha flow starts.
		/// </summary>
		private GameObject _homeBackground = null;
		/// <summary>
		/// Same lifecycle as _homeBackground: hidden while the gacha scene shows and restored when
		/// it closes.
		/// </summary>
		private GameObject _background = null;

		/// <summary>
		/// 背景音樂表
		/// </summary>
		private BgmDesignTable _bgmTbl = null;

		/// <summary>
		/// 場景音樂表
		/// </summary>
		private SceneBgmDesignTable _sceneBgmTbl = null;
		/// <summary>
		/// Gacha音樂
		/// </summary>
		private AudioCtrl _audioCrtl = null;
		/// <summary>
		/// 返回家園的音樂
		/// </summary>
		private AudioCtrl _audioHomeCrtl = null;
		#endregion

		#region [ 可寫入 ]
		/// <summary>
		/// Write-only; OnSceneEnabled and InitUI overwrite whatever is set here.
		/// </summary>
		public CharCtrl CharCtrl {
			set{_charCtrl = value; }
		}

		/// <summary>
		/// Gacha
		/// </summary>
		public GameObject HomeBackground {
			set {_homeBackground = value;}
		}

		/// <summary>
		/// Gacha
		/// </summary>
		public GameObject Background {
			set {_background = value;}
		}
		#endregion

		#region [ 執行程序 ]

		// --------------------------------------------------
		// 事件
		// --------------------------------------------------
		/// <summary>
		/// 商城的事件物件
		/// </summary>
		public EventDispatcher<SubSceneMallEvent> Event{get; private set;}

		// --------------------------------------------------
		// 生命週期
		// --------------------------------------------------

		/// <summary>
		/// 場景載入時調用,一生只會呼叫一次。
		/// </summary>
		protected override void OnSceneAwake(){
			SceneName = "mall";
			// Created at awake so listeners can subscribe before the first enable; every
			// navigation and ChangeGacha dispatch in this class goes through it.
			Event = new EventDispatcher<SubSceneMallEvent>();
			// Must run before LoadAudioBgm, because LoadAudioBgm indexes _sceneBgmTbl and _bgmTbl,
			// and InitSingleton is what fills them.
			InitSingleton();
			LoadAudioBgm();
		}

		/// <summary>
		/// 在此場景生命週期中，只有第一次進入此場景時會呼叫，接著會呼叫 OnsceneEnabled()
		/// </summary>
		protected override void OnSceneStart(){
		}

		/// <summary>
		/// 場景更新,有效狀態(後景狀態是無效狀態)
		/// </summary>
		protected override void OnSceneUpdate(){
		}

		/// <summary>
		/// 場景啟用時調用
		/// 從雷達或其他場景(子場景)切換到此場景時，會呼叫的方法。
		/// </summary>
		protected override void OnSceneEnabled(){

			//動態判定是否重新設定 得到 CharCtrl
			SceneHome sh = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
			// Re-read on each enable because the home scene resets its character control when the
			// mall exits (see HomeOnClick).
			_charCtrl = sh.GetCharCtrl();

			//ShopLayer
			_player.PlayerShop.panelType = Game.Play.Shop.PanelType.Mall;
			_player.PlayerShop.nowShopID = 1;
			// Loading is asynchronous; the rest of the setup happens in OnPanelLoaded under the
			// "panel_mall" case.
			SingletonBase<PanelManager>.Instance.LoadPanel(
				"panel_mall", centerAnchor,
				new PanelManager.PanelLoaded(OnPanelLoaded)
			);

			// The ESC listener is added here and removed on disable. OpenGacha also removes it,
			// and CloseGacha or a failed gacha load adds it back, so ESC cannot leave the mall
			// while the gacha scene is up.
			SingletonBase<SceneGlobal>.Instance.Event.AddListener(
				(byte)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown
			);
		}

		/// <summary>
		/// 場景關閉時調用（設定自訂的效果）
		/// 從商城場景切換到其他子場景或全域場景時，會呼叫的方法。
		/// </summary>
		protected override void OnSceneDisabled(){
			// Detaches the panel, gacha panel, shop and schedule listeners that AddEvent and
			// OnPanelLoaded attached.
			RemoveEvent();
			SingletonBase<SceneGlobal>.Instance.Event.RemoveListener(
				(byte)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown
			);

			// The panel is only hidden, not released; the next enable loads it again and reuses
			// the cached reference.
			if(_panelMall)_panelMall.SetActive(false);
		}

		/// <summary>
		/// 場景被摧毀時調用
		/// </summary>
		protected override void OnSceneDestroy(){
			// 應用程式結束時，停止釋放資源
			if(GameRuntime.IsShuttingDown){
				// When the application is shutting down, the references are left as they are.
				return;
			}

			// Only drops references; listener removal already happened in OnSceneDisabled.
			_panelMall = null;
			_panelGacha = null;
			_player = null;
			_bgmTbl = null;
			_sceneBgmTbl = null;
			_audioCrtl = null;
			_audioHomeCrtl = null;
		}

		/// <summary>
		/// 場景被切換時調用。
		/// </summary>
		protected override void OnSceneSwitched(){
		}

		// --------------------------------------------------
		// 委派
		// --------------------------------------------------
		/// <summary>
		/// 控制模式的 Panel 載入完成後執行。
		/// </summary>
		private void OnPanelLoaded(string panelName, GameObject panelGo, PanelException exception, params object[] args){
			// Both panel loads pass this same callback, so the panel name selects the setup
			// branch.
			switch(panelName){
				case "panel_mall":
					if (!_initDone)
					{
						// The `as` cast leaves _panelMall null if the loaded panel is not a
						// PanelStore.
						_panelMall = SingletonBase<PanelManager>.Instance.GetPanel("panel_mall") as PanelStore;
					}
					_panelMall.SetCharID(SingletonBase<Game.Play.Player>.Instance.PlayerCommonInfo.CharId);
					InitUI();
					// Runs on every panel_mall load and pairs with RemoveEvent in OnSceneDisabled,
					// giving one set of listeners per enable.
					AddEvent();
					_initDone = true;
					break;
				case "panel_gacha":
					// The gacha panel is fetched only once and cached for later openings.
					if (!_panelGacha)
					{
						_panelGacha = SingletonBase<PanelManager>.Instance.GetPanel("panel_gacha") as PanelGacha;
					}
					// These listeners are added here on the first gacha load and in OpenGacha's
					// reuse branch on later openings; RemoveEvent detaches them on disable.
					_panelGacha.Event.AddListener(PanelGachaEventType.TURN_BACKPACK, GachaTurnBackpack);
					_panelGacha.Event.AddListener(PanelGachaEventType.GACHA_ON_CLICK, GachaOnClick);

					// The panel is passed through a polling coroutine, so the assignment waits
					// until _gachaScript exists.
					StartCoroutine(SetScriptPanel());
					break;
				default:
					break;
			}
			// Runs for every loaded panel name, including names that matched no case.
			SingletonBase<PanelManager>.Instance.SwitchPanel(panelName);
		}

		/// <summary>
		/// 延遲PanelGacha給Script
		/// </summary>
		private IEnumerator SetScriptPanel()
		{
			// Checks every half second and ends only once the panel is assigned; if _gachaScript
			// never appears, the loop keeps waiting.
			while(true)
			{
				if(_gachaScript)
				{
					_gachaScript.PanelGacha = _panelGacha;
					yield break;
				}
				else
				{
					yield return new WaitForSeconds( 0.5f );
				}
			}
		}
		#endregion
		/// <summary>
		/// 初始化 須先參考之單例化類別
		/// </summary>
		private void InitSingleton(){
			if(GameRuntime.IsShuttingDown) {return;}
			_player = Player.Instance;
			_bgmTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BgmDesignTable>();
			_sceneBgmTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SceneBgmDesignTable>();
		}

		/// <summary>
		/// 初始化UI 內容請另寫著重於版面而非功能面
		/// </summary>
		public void InitUI(){
			// Without a store panel nothing happens. With one, the character model is reparented
			// under the panel's modelPosition, moved to its world position and given to the panel
			// as ModelCtrl. CloseGacha calls this too, so the model is placed again after the
			// gacha.
			if(_panelMall){
				SceneHome sh = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
				_charCtrl = sh.GetCharCtrl();
				if(_charCtrl){
					_charCtrl.transform.parent = _panelMall.modelPosition.transform;
					_charCtrl.transform.position = _panelMall.modelPosition.transform.position;
					_panelMall.ModelCtrl = _charCtrl;
				}
			}
		}

		private void InitGachaUI(){
			if(_panelGacha){
			}
		}

		// 加委派事件
		private void AddEvent(){
			if(_panelMall){
				_panelMall.Event.AddListener(PanelStoreEventType.HOME_ON_CLICK,HomeOnClick);
				_panelMall.Event.AddListener(PanelStoreEventType.TURN_BACKPACK,MallTurnBackpack);
				_panelMall.Event.AddListener(PanelStoreEventType.STORE_ON_CLICK,StoreClick);
				_panelMall.Event.AddListener(PanelStoreEventType.VIP_ON_CLICK,VipOnClick);	//Gacha
			}
			if(_player){
				// Server-driven shop results (list ready, purchase, gacha draw) and gacha flow
				// commands (close, restart, skip) all arrive on PlayerShop.Event.
				_player.PlayerShop.Event.AddListener((byte)ShopEventType.SET_LIST_COMPLETE,SetListComplete);
				_player.PlayerShop.Event.AddListener((byte)ShopEventType.BUY_REPLY,BuyReply);
				_player.PlayerShop.Event.AddListener((byte)ShopEventType.GACHA_REPLY,PickupReply);
				
				_player.PlayerShop.Event.AddListener((byte)ShopEventType.CLOSE_GACHA,CloseGacha);
				_player.PlayerShop.Event.AddListener((byte)ShopEventType.RESTART_GACHA,RestartGacha);
				_player.PlayerShop.Event.AddListener((byte)ShopEventType.SKIP_GACHA,SkipGacha);
				//排程每日秘書
				_player.PlayerSchedule.Event.AddListener((byte)ScheduleEvent.ADD_QUOTA, OnUpdateQuota);
			}
		}

		// 移除委派事件
		private void RemoveEvent(){
			if(_panelMall){
				_panelMall.Event.RemoveListener(PanelStoreEventType.HOME_ON_CLICK,HomeOnClick);
				_panelMall.Event.RemoveListener(PanelStoreEventType.TURN_BACKPACK,MallTurnBackpack);
				_panelMall.Event.RemoveListener(PanelStoreEventType.STORE_ON_CLICK,StoreClick);
			}
			if(_panelGacha){
				_panelGacha.Event.RemoveListener(PanelGachaEventType.TURN_BACKPACK, GachaTurnBackpack);
				_panelGacha.Event.RemoveListener(PanelGachaEventType.GACHA_ON_CLICK, GachaOnClick);
			}
			if(_player){
				_player.PlayerShop.Event.RemoveListener((byte)ShopEventType.SET_LIST_COMPLETE,SetListComplete);
				_player.PlayerShop.Event.RemoveListener((byte)ShopEventType.BUY_REPLY,BuyReply);
				_player.PlayerShop.Event.RemoveListener((byte)ShopEventType.GACHA_REPLY,PickupReply);
				
				_player.PlayerShop.Event.RemoveListener((byte)ShopEventType.CLOSE_GACHA,CloseGacha);
				_player.PlayerShop.Event.RemoveListener((byte)ShopEventType.RESTART_GACHA,RestartGacha);
				_player.PlayerShop.Event.RemoveListener((byte)ShopEventType.SKIP_GACHA,SkipGacha);
				//排程每日秘書
				_player.PlayerSchedule.Event.RemoveListener((byte)ScheduleEvent.ADD_QUOTA, OnUpdateQuota);
			}
		}

		/// click home btn event
		private void HomeOnClick(PanelStoreEvent e){
			// Passes "start_menu" as the target to listeners of Event. Then SceneHome takes back
			// the character model that InitUI moved, IsDone marks the sub-scene finished, and the
			// global input lock is released if it is set.
			Event.Dispatch(
			(byte)SubSceneMallEvent.JumpSubScene,
			new SubSceneMallEvent( "start_menu" )
			);

			var act = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
			if(act != null)
			{
				act.ResetCharCtrl();
			}
			IsDone = true;
			
			if(SingletonBase<SceneGlobal>.Instance.InputKey.Lock){
				SingletonBase<SceneGlobal>.Instance.InputKey.Lock = false;
			}
		}

		/// click vip btn event
		private void VipOnClick(PanelStoreEvent e){
			// Same steps as HomeOnClick, but the jump target is "vip".
			Event.Dispatch(
			(byte)SubSceneMallEvent.JumpSubScene,
			new SubSceneMallEvent( "vip" )
			);

			var act = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
			if(act != null)
			{
				act.ResetCharCtrl();
			}
			IsDone = true;
			if(SingletonBase<SceneGlobal>.Instance.InputKey.Lock){
				SingletonBase<SceneGlobal>.Instance.InputKey.Lock = false;
			}
		}


		/// <summary>
		/// Press Key ESC and panel is shown, just back to home form mall
		/// </summary>
		/// <param name="evt"></param>
		private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
		{
			// ESC is ignored when this object is inactive, a store menu is open, a tutorial is
			// running, or a gacha reply is pending. Otherwise it goes home through the panel, for
			// example after PickupReply has cleared _waitGacha.
			if(!gameObject.activeInHierarchy)
			{
				return;
			}

			//a menu of the store panel is shown
			if(_panelMall && _panelMall.IsShowMenu())
			{
				return;
			}

			//if system is in tutorial step, back to home panel is not permitted
			if(SingletonBase<SceneGlobal>.Instance.IsInTutorial())
			{
				return;
			}
			// 等待Gacha回覆時不允許關閉商城
			if(_player.PlayerShop._waitGacha)
			{
				return;
			}

			if(_panelMall)
			{
				_panelMall.Home(null);
			}
		}

		/// <summary>
		/// 通知有更新的日常報告給秘書
		/// </summary>
		/// <param name="e"></param>
		private void OnUpdateQuota(ScheduleEvent e)
		{
			// The message is fixed and does not depend on the event's contents.
			SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(
					SysMsgID.AddScheduleQuotaSuccess // 加入 N 個日常報告成功
			);
		}

		/// <summary>
		/// 商城轉回背包
		/// </summary>
		/// <param name="e">Panel Store Event</param>
		private void MallTurnBackpack(PanelStoreEvent e){
			// Jumps to the backpack without resetting the character control or releasing the input
			// lock, unlike HomeOnClick.
			Event.Dispatch(
				(byte)SubSceneMallEvent.JumpSubScene,
				new SubSceneMallEvent( "backpack" )
			);

			IsDone = true;
		}

		/// <summary>
		/// 商點擊道具與載入
		/// </summary>
		/// <param name="e">Panel Store Event</param>
		private void StoreClick(PanelStoreEvent e){
			// Tag 0 selects shop 1 and any other tag selects shop 6; for example, tag 1 and tag 2
			// both give 6.
			int tag = (int)e.Value;
			if( tag == 0 ){
				//座騎
				SingletonBase<Player>.Instance.PlayerShop.nowShopID = 1;
			}else{
				//裝備
				SingletonBase<Player>.Instance.PlayerShop.nowShopID = 6;
			}
		}

		/// <summary>
		/// Gacha轉回背包
		/// </summary>
		/// <param name="e">Panel Gacha Event</param>
		private void GachaTurnBackpack(PanelGachaEvent e){
			// This listener is attached only after the gacha panel loads, so the gacha scene and
			// panel exist by the time it fires. It restores the backgrounds, plays the home music
			// if it has loaded, and then jumps to the backpack.
			_sceneGacha.SetActive(false);
			_panelGacha.SetActive(false);
			_homeBackground.SetActive(true);
			_background.SetActive(true);
			
			if(_audioHomeCrtl != null)	_audioHomeCrtl.Play();
			Event.Dispatch(
				(byte)SubSceneMallEvent.JumpSubScene,
				new SubSceneMallEvent( "backpack" )
			);

			IsDone = true;
		}

		/// <summary>
		/// Gacha事件-抽出道具
		/// </summary>
		/// <param name="e">Panel Gacha Event</param>
		private void GachaOnClick(PanelGachaEvent e){
			// Clicks are forwarded only once the gacha script has been obtained from the instance.
			if ( null != _gachaScript )
			{
				_gachaScript.MouseOnClick();
			}
		}

		/// <summary>
		/// 排序道具條件
		/// </summary>
		private void SetListComplete(ShopEvent e){
			// Hands the shop ID from the event to the store panel, so a store panel must exist
			// when the list completes.
			_panelMall.SetShopList(e.shopID);
		}

		/// <summary>
		/// 購買回覆
		/// </summary>
		/// <param name="e">商城事件物件</param>
		private void BuyReply(ShopEvent e){
			ShopBuyErrno Errno = e.buyErrno;
			// Purchase replies that arrive with no store panel are dropped.
			if(!_panelMall) return;
			int rp_ShopID = e.rpShopID;
			int rp_ProductID = e.rpProductID;
			int rp_Amount = e.rpAmount;
			_panelMall.BuyProductRply(Errno, rp_ShopID, rp_ProductID, rp_Amount);
			_panelMall.UpdateAfterBuyProduct();
		}
		
		/// <summary>
		/// 抽道具回覆
		/// </summary>
		/// <param name="e">商城事件物件</param>
		private void PickupReply(ShopEvent e){
			ShopGachaErrno Errno = e.gachaErrno;
			if(!_panelMall) return;
			// The panel gets the result code and items for every reply; the switch to the gacha
			// happens only when the code is 0.
			_panelMall.PickupRply(Errno,e.pickupItems);
			if( (int)Errno == 0 ){			//若OK則切換頁面
				
				// The draw list is rebuilt without zero entries; for example, pickupItems {5, 0,
				// 7} gives gachaItem {5, 7} and gachaNumber 2.
				_player.PlayerShop.gachaItem.Clear();
				for( int i=0;i < e.pickupItems.Length ;i++){
					if( e.pickupItems[i] != 0 ){
						_player.PlayerShop.gachaItem.Add(e.pickupItems[i]);
					}
				}
				if(_sceneGacha){
					_sceneGacha.SetActive(false);
				}
				if(_panelGacha){
					_panelGacha.SetActive(false);
				}
				_player.PlayerShop.gachaNumber = _player.PlayerShop.gachaItem.Count;
				
				OpenGacha();
			}
			// Cleared for every reply, success or failure, which lets the ESC handler act again.
			_player.PlayerShop._waitGacha = false;		//若Server端處理完成is使為false
		}

		/// <summary>
		/// 開啟Gacha場景與Panel
		/// </summary>
		private void OpenGacha(){
			// Hides the mall and its backgrounds and stops ESC handling. The first opening loads
			// the prefab and OnGachaLoaded finishes the setup; later openings reactivate the
			// cached scene and panel here.
			_panelMall.SetActive(false);
			_homeBackground.SetActive(false);
			_background.SetActive(false);
			SingletonBase<SceneGlobal>.Instance.Event.RemoveListener((byte)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);

			if(!_sceneGacha){
				LoadGachaPrefab();
			}else{
				SingletonBase<PanelManager>.Instance.SwitchPanel( "panel_gacha" );
				_panelGacha.Event.AddListener(PanelGachaEventType.TURN_BACKPACK, GachaTurnBackpack);
				_panelGacha.Event.AddListener(PanelGachaEventType.GACHA_ON_CLICK, GachaOnClick);

				//設定Gacha場景的 Render 設定
				SceneRenderSettingConfig config = _sceneGacha.GetComponent<SceneRenderSettingConfig>();
				// The gacha instance's render and lightmap config is applied before the scene is
				// shown.
				SingletonBase<SceneManager>.Instance.SetRanderSettingAndLightMap(config);

				_sceneGacha.SetActive(true);
				SingletonBase<SceneGlobal>.Instance.ConnectingWordActive(false);
			}

			// The gacha music plays only if CbLoadBgm has already stored it.
			if(_audioCrtl != null)	_audioCrtl.Play();
		}

		/// <summary>
		/// 關閉Gacha，將發送至Server
		/// </summary>
		private void CloseGacha(ShopEvent e){
			// Reverses OpenGacha: hides the gacha, restores ESC, dispatches ChangeGacha with no
			// value, shows the backgrounds, places the model again through InitUI, switches to the
			// mall panel and plays the home music.
			_sceneGacha.SetActive(false);
			_panelGacha.SetActive(false);
			SingletonBase<SceneGlobal>.Instance.Event.AddListener((byte)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
			Event.Dispatch(
				(byte) SubSceneMallEvent.ChangeGacha,
				new SubSceneMallEvent( )
			);

			_homeBackground.SetActive(true);
			_background.SetActive(true);
			InitUI();

			SingletonBase<PanelManager>.Instance.SwitchPanel( "panel_mall" );
			if(_audioHomeCrtl != null)	_audioHomeCrtl.Play();
			
			//OverGachaEvent
			if(SingletonBase<SceneGlobal>.Instance.IsInTutorial())
			{				
				// In a tutorial, closing the gacha sets CloseGachaFl and ends the tutorial.
				_player.PlayerShop.CloseGachaFl = true;
				SingletonBase<SceneGlobal>.Instance.CloseTutorial();
			}
		}
		
		/// <summary>
		/// 重新開始Gacha
		/// </summary>
		private void RestartGacha(ShopEvent e){
			// Only hides the gacha; it shows again when the next successful PickupReply calls
			// OpenGacha.
			_sceneGacha.SetActive(false);
			_panelGacha.SetActive(false);
		}

		/// <summary>
		/// 跳過Gacha
		/// </summary>
		private void SkipGacha(ShopEvent e){
			// Both the script and the panel must already exist, since each is called without a
			// check.
			_gachaScript.SkipGacha();
			_panelGacha.SkipGacha();
		}

		/// <summary>
		/// 循序放入Gacha氣球道具模型
		/// </summary>
		private void LoadGachaPrefab(){
			// The folder and name are joined into the asset path, and the name alone also serves
			// as the asset name.
			string URI_LOCAL = "art/scene/";
			string SCENE_NAME_L = "scene_w01";

			AssetUri assetUri = new AssetUri(
				URI_LOCAL + SCENE_NAME_L, 
				SCENE_NAME_L, 
				TypeControl.Prefab
			);

			//取得Gacha場景
			SingletonBase<AssetsManager>.Instance.GetObject(assetUri, OnGachaLoaded);
		}

		/// <summary>
		/// 載入Gacha場景完成
		/// </summary>
		private void OnGachaLoaded(AssetData assetData, AssetException assetException, params object[] args){
			if(null != assetException){
				// The failure branch undoes what OpenGacha hid; the success branch builds the
				// gacha scene.
				TitanUtil.Log.Error(assetException.ToString());
				// Without the gacha scene the mall comes back: what OpenGacha turned off is
				// turned on again.
				_panelMall.SetActive(true);
				_homeBackground.SetActive(true);
				_background.SetActive(true);
				SingletonBase<SceneGlobal>.Instance.Event.AddListener((byte)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
			}else{
				_sceneGacha = Object.Instantiate(assetData.Asset) as GameObject;
				// Parented under this sub-scene, so the instance is deactivated and destroyed
				// along with it.
				_sceneGacha.transform.parent = transform;			
				_gachaScript = _sceneGacha.GetAddComponent<GachaScript>();
				
				//設定Gacha場景的 Render 設定
				SceneRenderSettingConfig config = _sceneGacha.GetComponent<SceneRenderSettingConfig>();
				// The render config is applied as soon as the instance exists, before its panel
				// loads.
				SingletonBase<SceneManager>.Instance.SetRanderSettingAndLightMap(config);
				
				// The gacha panel loads asynchronously; the "panel_gacha" case of OnPanelLoaded
				// attaches its listeners and passes it to the script.
				SingletonBase<PanelManager>.Instance.LoadPanel( "panel_gacha", centerAnchor, new PanelManager.PanelLoaded(OnPanelLoaded));
				_gachaScript.BalloonExplodeSound = _audioBalloonExplode;
				SingletonBase<SceneGlobal>.Instance.ConnectingWordActive(false);
			}
		}
		
		// --------------------------------------------------
		// 音效與背景音樂
		// --------------------------------------------------
		/// <summary>
		/// 開始 載入Gacha與返回家園的背景音樂
		/// </summary>
		private void LoadAudioBgm(){
			//-- gacha
			SceneBgmDesignData sceneBgmDesignData = _sceneBgmTbl["gacha"];
			// Each lookup returns from the whole method when it finds nothing, so a missing gacha
			// row or clip also stops the home music from loading.
			if(null == sceneBgmDesignData){return;}
			BgmDesignData bgmDesignData = _bgmTbl.GetDesignData(sceneBgmDesignData.bgmId);
			if(null == bgmDesignData){return;}
			// Build reports through a callback; _audioCrtl stays null until CbLoadBgm runs, which
			// is why each player of it checks for null first.
			AudioBuilder builder = new AudioBuilder(Game.Core.Audio.AudioType.Bgm);
			builder.AddClipToBuild(bgmDesignData.bgm);
			builder.Build(CbLoadBgm);
			//-- start menu
			sceneBgmDesignData = _sceneBgmTbl["home"];
			if(null == sceneBgmDesignData){return;}
			bgmDesignData = _bgmTbl.GetDesignData(sceneBgmDesignData.bgmId);
			if(null == bgmDesignData){return;}
			AudioBuilder builder1 = new AudioBuilder(Game.Core.Audio.AudioType.Bgm);
			builder1.AddClipToBuild(bgmDesignData.bgm);
			builder1.Build(CbLoadBgmHome);
		}
		
		/// <summary>
		/// 載入背景音樂後，執行的委派方法(Gacha)
		/// </summary>
		/// <param name="audioCtrl">Audio control.</param>
		/// <param name="audioException">Audio exception.</param>
		/// <param name="args">Arguments.</param>
		private void CbLoadBgm(AudioCtrl audioCtrl, AudioException audioException, params object[] args){
			// On an error only a warning is logged and the field keeps its previous value; a
			// loaded clip is set to loop before it is stored.
			if(null != audioException){
				TitanUtil.Log.Warn(audioException.Message);
				return;
			}
			if(audioCtrl != null){
				audioCtrl.Loop = true;
				_audioCrtl = audioCtrl;
			}
		}

		/// <summary>
		/// 載入背景音樂後，執行的委派方法(Home)
		/// </summary>
		private void CbLoadBgmHome(AudioCtrl audioCtrl, AudioException audioException, params object[] args){
			// Mirrors CbLoadBgm for the home music, storing it in _audioHomeCrtl.
			if(null != audioException){
				TitanUtil.Log.Warn(audioException.Message);
				return;
			}
			if(audioCtrl != null){
				audioCtrl.Loop = true;
				_audioHomeCrtl = audioCtrl;
			}
		}
		
		#region static member
		private static Dictionary<string,int> abw;
		#endregion
	}
	
	// --------------------------------------------------
	// 事件
	// --------------------------------------------------
	/// <summary>
	/// 用來判定商城場景用來跳轉子場景的事件
	/// </summary>
	public sealed class SubSceneMallEvent : EventBase {
		/// <summary>
		/// 跳轉子場景
		/// </summary>
		public const byte JumpSubScene = 1;

		/// <summary>
		/// 關閉Gacha
		/// </summary>
		public const byte ChangeGacha = 2;

		/// <summary>
		/// Carries the target sub-scene name for JumpSubScene ("start_menu", "vip" or "backpack")
		/// and stays null for ChangeGacha, which uses the parameterless constructor.
		/// </summary>
		private object _value;

		/// <summary>
		/// Constructor for SubSceneMallEvent.
		/// </summary>
		public SubSceneMallEvent(){}
		
		/// <summary>
		/// Constructor for SubSceneMallEvent.
		/// </summary>
		public SubSceneMallEvent(object value){
			_value = value;
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public object Value{
			get{return _value;}
		}
	}
}
