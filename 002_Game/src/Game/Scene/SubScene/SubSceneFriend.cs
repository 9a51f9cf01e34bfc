/*
 * Runs the friend sub-scene. When the scene is enabled, it asks the panel manager to load and
 * switch to the friend panel under topAnchor. Once the panel is loaded, it wires the player's
 * friend events and the panel's click events to this scene. Friend results such as lists, search,
 * invite, remove, accept, reject and new invites go straight to the panel. The scene finishes on a
 * home click, and opening a friend's info hands control to the parent home scene's share-info
 * control, which calls back to reload the friend panel.
 */
using Game.Core.Common;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Gui.Panel;
using Game.Friend;
using Game.Play;
using Game.Play.Friend;
using UnityEngine;

namespace Game.Scene.SubScene {
	public class SubSceneFriend : SceneBase {
		[SerializeField]
		private Transform topAnchor;
		
		//////////////////////////////////////////////////////////////////////
		private bool _loading;
		/// <summary>
		/// Fetched from the panel manager only on the first completed load of the friend panel,
		/// reused on later loads and cleared on destroy.
		/// </summary>
		private PanelFriend _panelFriend;
		private Player _player;
		/// <summary>
		/// Set after the first panel-loaded callback, so reloads from BackToHelp skip the panel
		/// lookup.
		/// </summary>
		private bool _initDone;
		/// <summary>
		/// Payload of the last info click; its acc is used to open the share info.
		/// </summary>
		private FriendInfoData _friendInfoData;
		//////////////////////////////////////////////////////////////////////
		protected override void OnSceneAwake()
		{
			SceneName = "friend";
			InitSingleton();
		}

		protected override void OnSceneStart()
		{
		}
		
		protected override void OnSceneUpdate()
		{
			// Works with OnPanelLoaded: while _loading is true that callback sets Progress to 1.
			// This check then clears the flag, so EnableScene runs once per load.
			if(_loading == true && Progress >= 1.0f) {
				_loading = false;
				
				SingletonBase<SceneManager>.Instance.EnableScene();
			}
		}
		
		protected override void OnSceneEnabled()
		{
			SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch("panel_friend",
																topAnchor,
																OnPanelLoaded);
			
			// Added on enable and removed in OnSceneDisabled, so Esc is handled only while this
			// scene is enabled.
			SingletonBase<SceneGlobal>.Instance.Event.AddListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
		}

		protected override void OnSceneDisabled()
		{
			// Detaches the player's friend listeners and the panel's home-click listener that
			// AddEvent attached.
			RemoveEvent();
			SingletonBase<SceneGlobal>.Instance.Event.RemoveListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
		}
		
		protected override void OnSceneDestroy()
		{
			// During application shutdown the references are left untouched; otherwise both are
			// cleared.
			if(GameRuntime.IsShuttingDown) return;
			_player = null;
			_panelFriend = null;
		}

		protected override void OnSceneSwitched()
		{
		}
		
		//////////////////////////////////////////////////////////////////////
		private void InitSingleton()
		{
			if(GameRuntime.IsShuttingDown) return;
			_player = SingletonBase<Player>.Instance;
		}
		
		//////////////////////////////////////////////////////////////////////
	
		private void OnPanelLoaded(string panelName,
									GameObject panelGo,
									PanelException exception,
									params object[] args)
		{
			switch(panelName) {
				case "panel_friend":
					if(_initDone == false) {
						_panelFriend = SingletonBase<PanelManager>.Instance.GetPanel<PanelFriend>("panel_friend");
					}
					// Runs on every load of the panel. The HasListener checks in AddEvent keep a
					// reload from registering any handler twice.
					AddEvent();
					if(_loading == true) {
						Progress = 1.0f;
					}
					_initDone = true;
					break;
			}
		}
	
		/// <summary>
		/// Ends the scene and releases the input key lock if it is held.
		/// </summary>
		private void HomeOnClick(PanelFriendEvent e)
		{
			IsDone = true;
			if(SingletonBase<SceneGlobal>.Instance.InputKey.Lock == true) {
				SingletonBase<SceneGlobal>.Instance.InputKey.Lock = false;					
			}
		}
		
		private void AddEvent()
		{
			// Unity object test: a missing or destroyed player or panel evaluates false, and its
			// listeners are skipped.
			if(_player) {
				if(_player.PlayerFriend.Event.HasListener(FriendEventType.GET_FRIEND_LIST, GetFriendList) == false) {
					_player.PlayerFriend.Event.AddListener(FriendEventType.GET_FRIEND_LIST, GetFriendList);					
				}
				if(_player.PlayerFriend.Event.HasListener(FriendEventType.GET_INVITE_LIST, GetInviteList) == false) {
					_player.PlayerFriend.Event.AddListener(FriendEventType.GET_INVITE_LIST, GetInviteList);					
				}
				if(_player.PlayerFriend.Event.HasListener(FriendEventType.SEARCH_DONE, SearchDone) == false) {
					_player.PlayerFriend.Event.AddListener(FriendEventType.SEARCH_DONE, SearchDone);					
				}
				if(_player.PlayerFriend.Event.HasListener(FriendEventType.INVITE_DONE, InviteDone) == false) {
					_player.PlayerFriend.Event.AddListener(FriendEventType.INVITE_DONE, InviteDone);					
				}
				if(_player.PlayerFriend.Event.HasListener(FriendEventType.REMOVE_DONE, RemoveDone) == false) {
					_player.PlayerFriend.Event.AddListener(FriendEventType.REMOVE_DONE, RemoveDone);					
				}
				if(_player.PlayerFriend.Event.HasListener(FriendEventType.ACCEPT_DONE, AcceptDone) == false) {
					_player.PlayerFriend.Event.AddListener(FriendEventType.ACCEPT_DONE, AcceptDone);					
				}
				if(_player.PlayerFriend.Event.HasListener(FriendEventType.REJECT_DONE, RejectDone) == false) {
					_player.PlayerFriend.Event.AddListener(FriendEventType.REJECT_DONE, RejectDone);					
				}
				if(_player.PlayerFriend.Event.HasListener(FriendEventType.HAS_INVITE, HasInvite) == false) {
					_player.PlayerFriend.Event.AddListener(FriendEventType.HAS_INVITE, HasInvite);					
				}
				
			}
			
			if(_panelFriend) {
				if(_panelFriend.Event.HasListener(PanelFriendEventType.HOME_ON_CLICK, HomeOnClick) == false) {
					_panelFriend.Event.AddListener(PanelFriendEventType.HOME_ON_CLICK, HomeOnClick);
				}
				if(_panelFriend.Event.HasListener(PanelFriendEventType.INFO_ON_CLICK, OpenFriendInfo) == false) {
					_panelFriend.Event.AddListener(PanelFriendEventType.INFO_ON_CLICK, OpenFriendInfo);
				}
			}
		}
		
		private void RemoveEvent()
		{
			if(_player) {
				_player.PlayerFriend.Event.RemoveListener(FriendEventType.GET_FRIEND_LIST, GetFriendList);
				_player.PlayerFriend.Event.RemoveListener(FriendEventType.GET_INVITE_LIST, GetInviteList);
				_player.PlayerFriend.Event.RemoveListener(FriendEventType.SEARCH_DONE, SearchDone);
				_player.PlayerFriend.Event.RemoveListener(FriendEventType.INVITE_DONE, InviteDone);
				_player.PlayerFriend.Event.RemoveListener(FriendEventType.REMOVE_DONE, RemoveDone);
				_player.PlayerFriend.Event.RemoveListener(FriendEventType.ACCEPT_DONE, AcceptDone);
				_player.PlayerFriend.Event.RemoveListener(FriendEventType.REJECT_DONE, RejectDone);
				_player.PlayerFriend.Event.RemoveListener(FriendEventType.HAS_INVITE, HasInvite);
			}
			if(_panelFriend) {
				_panelFriend.Event.RemoveListener(PanelFriendEventType.HOME_ON_CLICK, HomeOnClick);
			}
		}
		
		/// <summary>
		/// This and the following handlers only relay event data to the panel: the errno, plus the
		/// friend struct or friend id where the event carries one.
		/// </summary>
		private void GetFriendList(FriendEvent e)
		{
			_panelFriend.SetFriendList();
		}
		
		private void GetInviteList(FriendEvent e)
		{
			_panelFriend.SetInviteList();
		}
		
		private void SearchDone(FriendEvent e)
		{			
			_panelFriend.SearchReply(e._errno, e._friendStruct);
		}
		
		private void InviteDone(FriendEvent e)
		{
			_panelFriend.InviteReply(e._errno);			
		}
		
		private void RemoveDone(FriendEvent e)
		{
			_panelFriend.RemoveReply(e._errno, e._friendID);	
		}
		
		private void AcceptDone(FriendEvent e)
		{
			_panelFriend.AcceptReply(e._errno, e._friendID);
		}
		
		private void RejectDone(FriendEvent e)
		{
			_panelFriend.RejectReply(e._errno, e._friendID);	
		}
		
		private void HasInvite(FriendEvent e)
		{
			_panelFriend.HasInvite();
		}

		private void OpenFriendInfo(PanelFriendEvent e)
		{
			_friendInfoData = e.Value as FriendInfoData;
            // The parent is taken to be SceneHome. The share-info control opens by the friend's
            // acc, and its doneCb is pointed at BackToHelp so that closing it returns here.
            var parent = Parent as SceneHome;
            parent.GetShareInfoCtrl().OpenShareInfoByAcc(_friendInfoData.acc);
            parent.GetShareInfoCtrl().doneCb = new ShareInfo.ShareInfoCtrl.ShareInfoCtrlIsDone(this.BackToHelp);


		}

		/// <summary>
		/// Reloads the friend panel through the same callback. Because _initDone is already true,
		/// the stored panel is reused and AddEvent re-attaches any listeners that are missing.
		/// </summary>
		private void BackToHelp()
        {
            SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch("panel_friend",
                                                                topAnchor,
                                                                OnPanelLoaded);
        }


		private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
		{
			// Esc is ignored while this object is inactive in the hierarchy, during a tutorial, or
			// while the friend remove or error message is showing. Otherwise the panel's Home
			// runs.
			if(!gameObject.activeInHierarchy) return;
			if(SingletonBase<SceneGlobal>.Instance.IsInTutorial()) return;
			if(_player.PlayerFriend._showRemoveMsg) return;
			if(_player.PlayerFriend._showErrorMsg) return;
			if(_panelFriend) { 
				_panelFriend.Home();
			}
        }
	}
}
