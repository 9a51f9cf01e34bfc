/*
 * Opens the VIP view owned by the home scene and mirrors its state in IsDone: the view's done
 * callback sets IsDone to true and its opened callback sets it to false. Each enable resets IsDone
 * and opens the view again; outside the home scene nothing opens and IsDone stays false.
 */
using Game.Core.Common;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Gui.Panel;
using Game.Play;
using Game.vip;

using UnityEngine;

using Input = UnityEngine.Input;

namespace Game.Scene.SubScene
{
    public class SubSceneVip : SceneBase
    {
        [SerializeField]
        private UIAnchor _anchor;

        private VipCtrl _vc;

        protected override void OnSceneAwake()
        {
            SceneName = "vip";
        }

        protected override void OnSceneStart()
        {
            
        }

        protected override void OnSceneUpdate()
        {
            
        }

        protected override void OnSceneEnabled()
        {
            IsDone = false;
            OpenVipCtrl();
        }

        protected override void OnSceneDisabled()
        {
            if (GameRuntime.IsShuttingDown) return;
        }

        protected override void OnSceneDestroy()
        {
            _vc = null;
        }


        public void OpenVipCtrl()
        {
            var curScene = SingletonBase<SceneManager>.Instance.CurScene;
            var sceneHome = curScene as SceneHome;
            if (sceneHome != null)
            {
                _vc = sceneHome.GetVipCtrl();
                _vc.OpenVip();
                // Both callbacks are assigned after OpenVip is called, and each open replaces the
                // previous pair.
                _vc.doneCb = () =>
                {
                    IsDone = true;
                };
                _vc.openedCb = () =>
                {
                    IsDone = false;
                };
            }
        }
    }
}
