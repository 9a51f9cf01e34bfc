/*
 * Checks for key presses each time OnListener is called and runs the handler registered for that
 * key, and Escape is the only key registered. Escape does nothing while a system message shows or
 * on the login scene. On the home scene it raises ON_KEY_ESC_DOWN, and on any other scene it
 * pauses time and asks whether to quit. Lock blocks polling while the quit prompt is open, and the
 * prompt's cancel path releases it.
 */
using System;
using System.Collections.Generic;
using Game.Common;
using Game.Core;
using Game.Core.Common;
using Game.Core.Scene;
using UnityEngine;

namespace Game.Scene.Global
{
    public sealed class SceneGlobalInputKey
    {
        private const SysMsgID MSG_LEAVE_GAME = SysMsgID.PanelSysLeaveGame;

        private Dictionary<KeyCode,Action> _keyHandler;

        public SceneGlobalInputKey()
        {
            _keyHandler = new Dictionary<KeyCode, Action>
            {
                { KeyCode.Escape, OnEscKeyDown } ,
            };
        }

        private SceneGlobal root { get { return SingletonBase<SceneGlobal>.Instance; } }

        /// <summary>
        /// Set while the quit prompt is open, so key presses are ignored until the prompt is
        /// dismissed, and cleared on cancel.
        /// </summary>
        public bool Lock { get; set; }

        internal void OnListener()
        {
            if (GameRuntime.IsShuttingDown)
                return;

            if (Lock)
                return;

            foreach (var keyCode in _keyHandler.Keys)
            {
                if (!Input.GetKeyDown(keyCode))
                    continue;

                var handler = _keyHandler[keyCode];
                if (handler != null)
                    handler();
            }
        }

        public void ShowLeaveGameMsg(Action onConfirm, Action onCancel)
        {
            Action cbOnConfirm = () =>
            {
                if (onConfirm != null)
                    onConfirm();
                // The caller's confirm action runs before the application quits.
                Application.Quit();
            };

            Action cbOnCancel = () =>
            {
                if (onCancel != null)
                    onCancel();
                Lock = false;
            };

            // When another system message is already showing, the prompt is skipped and the cancel
            // path runs at once, so onCancel still fires and Lock is cleared.
            if (root.SysMsgIsInShowing())
                cbOnCancel();
            else
            {
                Lock = true;
                root.ShowNoticeMsg(MSG_LEAVE_GAME, cbOnConfirm, cbOnCancel);
            }
        }

        #region EventHandler

        private void OnEscKeyDown()
        {
            if (root.SysMsgIsInShowing())
                return;

            var curScene = SingletonBase<SceneManager>.Instance.CurScene;

            if (curScene != null && curScene.GetType() == typeof(SceneLogin))
                return;

            if (curScene != null && curScene.GetType() == typeof(SceneHome))
                root.Event.Dispatch((int) SceneGlobalEventType.ON_KEY_ESC_DOWN);
            else
            {
                // Time stays stopped while the prompt shows, and only the cancel path restores
                // timeScale to 1, since confirming quits.
                Time.timeScale = 0;
                ShowLeaveGameMsg(null, () => Time.timeScale = 1);
            }
        }
        #endregion
    }
}
