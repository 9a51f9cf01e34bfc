/*
 * Drives the school map panel. On awake it creates the panel's event dispatcher and collects the
 * MapItems beneath the panel. On start it wires click handlers for the city button, each map
 * button, each map's optional tip button and the optional background collider. Clicks become
 * PanelSchoolMapEvent dispatches on Event, most carrying the map id, so listeners can subscribe
 * once awake has run. SetEntryButton stores which maps are visible and unlocked and applies that
 * to the collected map items straight away, so it needs awake to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using TitanUtil;
using Game.Core.Gui;
using Game.Core.Gui.Panel;
using Game.Core.Event;
using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Map;
using Game.Play.Map;

namespace Game.Gui.Panel
{
    public class PanelSchoolMap : PanelBase
    {
        public PanelSchoolMap()
            : base()
        {
		}
		
        protected override void OnPanelAwake()
        {
            Event = new EventDispatcher<PanelSchoolMapEvent>();
	    // Passing true also collects inactive MapItems, so maps that start hidden can later be
	    // shown by RefreshEntryButton.
	    _mapItem = gameObject.GetComponentsInChildren<Map.MapItem>(true);
	}
	
        protected override void OnPanelStart()
        {
	    this._toCityBtn.gameObject.GetAddComponent<UIEventListener>().onClick = OnChangeMapMode;
		
	    foreach (var map in _mapItem)
	    {
	        map.Button.gameObject.GetAddComponent<UIEventListener>().onClick = OnButtonSelect;
                if(map.TipButton != null)
                {
                    map.TipButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnButtonOpenTip;
                }
	    }
            if(_backgroundCollider != null)
            {
                this._backgroundCollider.gameObject.GetAddComponent<UIEventListener>().onClick = OnButtonCloseTip;
            }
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

        protected override void OnPanelDestroy()
        {
            // Skips teardown while the game is shutting down; otherwise UnInit drops the
            // dispatcher reference.
            if (GameRuntime.IsShuttingDown) return;
            UnInit();
        }

        public EventDispatcher<PanelSchoolMapEvent> Event
        {
            get;
            private set;
        }

        public void SetDraggableCamera(UIDraggableCamera uidc)
        {
            // Points the drag component at the camera that dragging on the map should move.
            _schoolMapCamera.draggableCamera = uidc;
	}

        public void SetEntryButton(Dictionary<int, LockStatus> entryInfo)
        {
	    _entryInfo = entryInfo;
            RefreshEntryButton();
	}

        public void ActiveDraggableCamera(bool active)
        {
            if (_schoolMapCamera != null)
            {
                _schoolMapCamera.enabled = active;
            }
            else
            {
                Log.Warn("Draggable camera has not been initialized yet");
            }
        }
		
        private void OnButtonSelect(GameObject go)
        {
            // The MapItem is looked up on the clicked object itself, so the map button is expected
            // to sit on the MapItem's own object.
            var mapId = go.GetComponent<MapItem>().MapId;
            Event.Dispatch((int)PanelSchoolMapEvent.EventType.SelectMap, new PanelSchoolMapEvent(mapId));
        }

        private void OnButtonOpenTip(GameObject go)
        {
            // The tip button's MapItem is searched through its parents, so the tip button can sit
            // anywhere below its map item.
            var mapId = go.GetComponentInParent<MapItem>().MapId;
            Event.Dispatch((int)PanelSchoolMapEvent.EventType.OpenMapTip, new PanelSchoolMapEvent(mapId));
        }

        private void OnButtonCloseTip(GameObject go)
        {
            // Closing the tip dispatches the event id alone, with no event argument and no map id.
            Event.Dispatch((int)PanelSchoolMapEvent.EventType.CloseMapTip);
        }

        private void OnChangeMapMode(GameObject go)
        {
            Event.Dispatch((int)PanelSchoolMapEvent.EventType.ChangeMapMode, new PanelSchoolMapEvent());
        }

        /// <summary>
        /// Maps missing from _entryInfo are hidden, and listed maps are shown with their button
        /// enabled only for Unlocked. For example, {3: Unlocked, 5: any other status} shows maps 3
        /// and 5, makes only 3 clickable, and hides every other id.
        /// </summary>
        private void RefreshEntryButton()
        {
            for (int i = 0; i < _mapItem.Length; ++i)
            {
	        int mapId = _mapItem[i].MapId;
	        if (_entryInfo.ContainsKey(mapId))
	        {
                    _mapItem[i].gameObject.SetActive(true);
	            _mapItem[i].Button.isEnabled = _entryInfo[mapId] == LockStatus.Unlocked? true : false;
	        }
	        else
	        {
	            _mapItem[i].gameObject.SetActive(false);
	        }
	    }
        }

        private void UnInit()
        {
            this.Event = null;
	}

        [SerializeField] private UIButton _toCityBtn;
        [SerializeField] private BoxCollider _backgroundCollider;
        [SerializeField] private UIDragCamera _schoolMapCamera;
        /// <summary>
        /// Map id to lock status as passed to SetEntryButton; its key set decides which maps are
        /// visible.
        /// </summary>
        private Dictionary<int, LockStatus> _entryInfo;
        private MapItem[] _mapItem;
    }
}
