/*
 * Runs the poke scene: it fetches poke info from the server, loads the poke panel, then turns slot
 * clicks into poke requests. Server replies arrive through the POKE_SLOT_SELECT event, which
 * updates the panel and reopens _isWaitingReply, the gate that lets one click through at a time.
 * The scene ends when the panel reports the poke finished, or early if the info request fails or
 * the panel fails to load.
 */
using System.Collections;
using UnityEngine;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Mission;
using Game.Common;

namespace Game.Scene
{
	public class SubScenePoke : SceneBase
	{
		[SerializeField]
		private GameObject _panelAnchorBoard;
		/// <summary>
		/// Set while a slot click is being handled; cleared when a click is rejected, when the
		/// notice is cancelled, or when PokeSlotOnSelect receives the reply.
		/// </summary>
		private bool _isWaitingReply;

		private PanelPoke _panelPoke;

		protected override void OnSceneAwake()
		{
			SceneName = "poke";
		}

		protected override void OnSceneStart()
		{
			return;
		}

		protected override void OnSceneUpdate()
		{
			return;
		}

		protected override void OnSceneEnabled()
		{
			Init ();

			// Init runs first so the reply listener is registered before any poke can be sent.
			StartCoroutine (SendPokeInfoReq ());
		}

		protected override void OnSceneDisabled()
		{
			UnInit ();
		}

		protected override void OnSceneDestroy()
		{
			if (GameRuntime.IsShuttingDown) {
				return;
			}
			_panelPoke = null;
		}

		protected override void OnSceneSwitched()
		{
			return;
		}

		private IEnumerator SendPokeInfoReq()
		{
			MissionRpcReq req = SingletonBase<Player>.Instance.PlayerMission.SendAssistPokeInfoReq ();
            
			while (!req.IsDone) {
				yield return null;
			}

			if (req.TimeOut) {
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit ();
				yield break;
			}

			// A failed info request is logged and simply ends the scene, unlike a timeout, which
			// returns to init.
			if (null != req.MissionException) {
				TitanUtil.Log.Error ("{0}", req.Error);
				SetSceneIsDone ();
			} else {
				StartCoroutine (LoadPokeData ());
			}
		}

		private IEnumerator SendPokeReq(int slotID)
		{
			MissionRpcReq req = SingletonBase<Player>.Instance.PlayerMission.SendAssistPokeReq (slotID);

			while (!req.IsDone) {
				yield return null;
			}

			if (req.TimeOut) {
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit ();
				yield break;
			}

			// A successful poke needs nothing here; the panel update comes through
			// PokeSlotOnSelect.
			if (null != req.Error) {
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit ();
			}
		}

		private IEnumerator LoadPokeData()
		{
			var aggregator = new CoroutineAggregator ();

			aggregator.AddCoroutine (LoadPanelData ());

			IEnumerator iter = aggregator.ExecuteAll ();
			while (iter.MoveNext ()) {
				Progress = aggregator.Progress;
				yield return null;
			}

			Progress = aggregator.Progress;
			OnPokeInfoLoaded ();
		}

		private IEnumerator LoadPanelData()
		{
			var panelPokeReq = SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch ("panel_poke",
				_panelAnchorBoard.transform);

			while (!panelPokeReq.IsDone) {
				yield return null;
			}

			PanelPreloaded ("panel_poke", panelPokeReq);
		}

		private void PanelPreloaded(string panelName, LoadPanelRequest req)
		{
			// A failed load leaves _panelPoke null, and OnPokeInfoLoaded then ends the scene.
			if (null != req.PanelException) {
				TitanUtil.Log.Error ("{0}", req.PanelException.ToString ());
				return;
			}

			switch (panelName) {
			case "panel_poke":
				_panelPoke = req.Panel as PanelPoke;
				InitPanelPoke ();
				break;

			default:
				TitanUtil.Log.Error("Unexpected panel name: {0}", panelName);
				break;
			}
		}

		private void InitPanelPoke()
		{
			if (null != _panelPoke) {
				// Added without HasListener checks; UnInit removes both on disable.
				_panelPoke.Event.AddListener (PanelPokeEventType.SLOT_ON_CLICK, PokeSlotOnClick);
				_panelPoke.Event.AddListener (PanelPokeEventType.POKE_ON_FINISH, PokeOnFinish);
				_panelPoke.SetDesignTable (SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable> ());
				_panelPoke.SetActive (true);
			}
		}

		private void OnPokeInfoLoaded()
		{
			if (null == _panelPoke) {
				SetSceneIsDone ();
				return;
			}
			var pokeInfo = SingletonBase<Player>.Instance.PlayerMission.PokeInfo;
			_panelPoke.SetPokeInfo (pokeInfo);
		}

		private void PokeSlotOnClick(PanelPokeEvent evt)
		{
			if (_isWaitingReply) {
				return;
			}
			_isWaitingReply = true;

			int slotID = (int)evt.Value;
			var pokeInfo = SingletonBase<Player>.Instance.PlayerMission.PokeInfo;
			// A slot already poked is ignored and the gate reopens.
			if (pokeInfo.slot.Contains (slotID)) {
				_isWaitingReply = false;
				return;
			}

			// True while pokes remain, e.g. count 3 with 2 slots poked gives 3 > 2.
			var isAvailable = pokeInfo.count > pokeInfo.slot.Count;

			// Slot 0 with pokes remaining first asks for confirmation, and cancelling reopens the
			// gate; with none remaining it is sent directly. Another slot with none remaining
			// makes the panel show all unpoked slots instead of sending.
			if (slotID == 0) {
				if (isAvailable) {
					System.Action sureAction = delegate {
						StartCoroutine(SendPokeReq(0));
					};
					System.Action cancelAction = delegate {
						_isWaitingReply = false;
					};
					SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg (SysMsgID.MissionAssistPokeNotice,
						sureAction, cancelAction);
				} else {
					StartCoroutine(SendPokeReq(0));
				}
			} else {
				if (isAvailable) {
					StartCoroutine (SendPokeReq (slotID));
				} else {
					_panelPoke.ShowAllUnPoked ();
					_isWaitingReply = false;
				}
			}
		}

		private void PokeOnFinish(PanelPokeEvent evt)
		{
			SetSceneIsDone ();
		}
			
		private void PokeSlotOnSelect(MissionEvent evt)
		{
			int slotID = (int)evt.Value1;
			// A reply for slot 0 finishes the poke; any other slot is marked as newly poked.
			if (0 == slotID) {
				_panelPoke.PokeFinished ();
			} else {
				_panelPoke.SetNewPokedSlot (slotID);
			}

			_isWaitingReply = false;
		}

		private void Init()
		{
			_isWaitingReply = false;

			SingletonBase<Player>.Instance.PlayerMission.Event.AddListener (MissionEventType.POKE_SLOT_SELECT, PokeSlotOnSelect);
		}

		private void UnInit()
		{
			SingletonBase<Player>.Instance.PlayerMission.Event.RemoveListener (MissionEventType.POKE_SLOT_SELECT, PokeSlotOnSelect);

			if (null != _panelPoke) {
				_panelPoke.Event.RemoveListener (PanelPokeEventType.SLOT_ON_CLICK, PokeSlotOnClick);
				_panelPoke.Event.RemoveListener (PanelPokeEventType.POKE_ON_FINISH, PokeOnFinish);
				_panelPoke.SetActive (false);
			}
		}

		private void SetSceneIsDone()
		{
			IsDone = true;
		}
	}
}
