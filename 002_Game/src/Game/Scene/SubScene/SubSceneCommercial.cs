/*
 * Runs the commercial sub-scene. On enable it loads "panel_commercial" under the anchor. When the
 * panel loads, it receives the commercial and system-message tables with every commercial id, and
 * then its back and page-change events are hooked up. Back sets IsDone, and a page change shows
 * the requested page. Progress is not changed here.
 */
using UnityEngine;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Core.Gui.Panel;
using Game.Gui.Panel;
using Game.Core.Form;
using Game.Form.Table;
using Game.Form.Row;
using Game.Play;


namespace Game.Scene.SubScene
{
    public class SubSceneCommercial : SceneBase
    {
        [SerializeField]
        private UIAnchor _anchor;

        private PanelCommercial _panelCommercial;

        protected override void OnSceneAwake()
        {
            SceneName = "commercial";
        }

        protected override void OnSceneStart() { }

        protected override void OnSceneUpdate() { }

        protected override void OnSceneEnabled()
        {
            // Cleared on each enable so a scene entered again does not report done straight away
            // from its previous visit.
            IsDone = false;
            PanelManager.Instance.LoadPanelAndSwitch("panel_commercial", _anchor.transform, OnPanelLoaded);
        }

        protected override void OnSceneDisabled()
        {
            // Uses Unity's object truth test, so a panel that is unassigned or destroyed skips
            // listener removal.
            if (_panelCommercial)
            {
                _panelCommercial.Event.RemoveListener(PanelCommercialEventType.CLICK_BACK_BTN, OnClickBackBtn);
                _panelCommercial.Event.RemoveListener(PanelCommercialEventType.CLICK_CHANGE_PAGE, ChangeCommericalPage);
            }
        }

        protected override void OnSceneDestroy()
        {
            if (GameRuntime.IsShuttingDown) { return; }
            _panelCommercial = null;
        }

        private void OnPanelLoaded(string panelName, GameObject panelGo, PanelException exception, params object[] srgs)
        {

            switch (panelName)
            {
                case "panel_commercial":
                    _panelCommercial = PanelManager.Instance.GetPanel<PanelCommercial>("panel_commercial");
                    // The panel gets its data before the listeners are attached.
                    InitPanelCommercial();

                    _panelCommercial.Event.AddListener(PanelCommercialEventType.CLICK_BACK_BTN, OnClickBackBtn);
                    _panelCommercial.Event.AddListener(PanelCommercialEventType.CLICK_CHANGE_PAGE, ChangeCommericalPage);

                    break;

            }
        }

        private void InitPanelCommercial()
        {
           CommercialDesignTable commercialTable = DesignTableManager.Instance.GetDesignTable<CommercialDesignTable>();
           SysMsgDesignTable sysmsgTable = DesignTableManager.Instance.GetDesignTable<SysMsgDesignTable>();
           int[] commercialIDArray = commercialTable.GetAllID();
           _panelCommercial.SetDesignTable(commercialTable, sysmsgTable, commercialIDArray);
        }


        private void OnClickBackBtn(PanelCommercialEvent e){
            IsDone = true;
        }

        private void ChangeCommericalPage(PanelCommercialEvent e)
        {
            // The payload must be a boxed int page index.
            int index = (int)e.Value;
            _panelCommercial.ShowCurPage(index);
        }
    }
}
