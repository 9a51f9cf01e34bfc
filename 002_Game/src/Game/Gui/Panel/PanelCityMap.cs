/*
 * Runs the city map panel: each MapItem button, its optional tip button, the background collider
 * and the switch button raise a PanelCityMapEvent on Event, with the map id attached where one
 * applies. SetEntryButton decides which map items are shown and which are clickable, while
 * SetDraggableCamera and ActiveDraggableCamera hand over the drag camera and switch it on or off.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Map;
using Game.Core.Asset;
using Game.Core.Scene;
using Game.Form.Table;
using Game.Form.Row;
using Game.Play.Map;

namespace Game.Gui.Panel {
  public class PanelCityMap : PanelBase {
    [SerializeField] private UIButton _toSchoolBtn;
    [SerializeField] private BoxCollider _backgroundCollider;
    [SerializeField] private UIDragCamera _cityMapCamera;

    public EventDispatcher<PanelCityMapEvent> Event { get; private set; }
    private MapItem[] _mapItem;
    /// <summary>
    /// Lock status per map id; map items with no entry are hidden.
    /// </summary>
    private Dictionary<int, LockStatus> _entryInfo;

    public PanelCityMap() {}

    protected override void OnPanelAwake() {
      Event = new EventDispatcher<PanelCityMapEvent>();
      // Includes inactive children so items hidden by RefreshEntryButton are still found and
      // wired.
      _mapItem = GetComponentsInChildren<MapItem>(true);
    }

    protected override void OnPanelStart() {
      // Listeners are attached in Start, after Awake has collected _mapItem.
      _toSchoolBtn.gameObject.GetAddComponent<UIEventListener>().onClick = this.OnChangeMapMode;
      for(int i = 0; i < _mapItem.Length; i++) {
        _mapItem[i].Button.gameObject.GetAddComponent<UIEventListener>().onClick = this.OnButtonSelect;
        if(_mapItem[i].TipButton != null) {
          _mapItem[i].TipButton.gameObject.GetAddComponent<UIEventListener>().onClick = this.OnButtonOpenTip;
        }
      }

      if(_backgroundCollider != null) {
        _backgroundCollider.gameObject.GetAddComponent<UIEventListener>().onClick = this.OnButtonCloseTip;
      }
    }

    protected override void OnPanelUpdate() {}

    protected override void OnPanelEnable() {}

    protected override void OnPanelDisable() {}

    protected override void OnPanelDestroy() {
      // The cleanup is skipped while the application is shutting down.
      if(false == GameRuntime.IsShuttingDown) {
        UnInit();
      }
    }

    public void SetDraggableCamera(UIDraggableCamera uidc) {
      _cityMapCamera.draggableCamera = uidc;
    }

    public void SetEntryButton(Dictionary<int, LockStatus> entryInfo) {
      _entryInfo = entryInfo;
      RefreshEntryButton();
    }

    public void ActiveDraggableCamera(bool active) {
      if(_cityMapCamera != null) {
        _cityMapCamera.enabled = active;
      }
      else {
        TitanUtil.Log.Warn("Draggable camera has not been initialized yet");
      }
    }

    private void OnButtonSelect(GameObject go) {
      // MapItem is read from the clicked object itself, so each item's Button must sit on the same
      // GameObject as its MapItem.
      int mapId = go.GetComponent<MapItem>().MapId;
      this.Event.Dispatch(PanelCityMapEventType.MAP_ITEM_ON_CLICK, new PanelCityMapEvent(mapId));
    }

    private void OnButtonOpenTip(GameObject go) {
      // Tip buttons sit below their MapItem, so the id is looked up among the parents.
      int mapId = go.GetComponentInParent<MapItem>().MapId;
      this.Event.Dispatch(PanelCityMapEventType.MAP_ITEM_ON_TIP, new PanelCityMapEvent(mapId));
    }

    private void OnButtonCloseTip(GameObject go) {
      // Sent with no event object, unlike the other dispatches.
      this.Event.Dispatch(PanelCityMapEventType.CLOSE_ITEM_TIP);
    }

    private void OnChangeMapMode(GameObject go) {
      this.Event.Dispatch(PanelCityMapEventType.SWITCH_MAP_ON_CLICK, new PanelCityMapEvent());
    }

    private void RefreshEntryButton() {
      for(int i = 0; i < _mapItem.Length; i++) {
        int mapId = _mapItem[i].MapId;
        // A shown item is clickable only when its status is Unlocked; any other status leaves it
        // visible but disabled.
        if(_entryInfo.ContainsKey(mapId)) {
          _mapItem[i].gameObject.SetActive(true);
          _mapItem[i].Button.isEnabled = (_entryInfo[mapId] == LockStatus.Unlocked) ? true : false;
        }
        else {
          _mapItem[i].gameObject.SetActive(false);
        }
      }
    }

    private void UnInit() {
      Event = null;
    }
  }
}
