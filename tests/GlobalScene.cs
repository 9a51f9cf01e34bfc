using System;
using System.Reflection;
using Game.Core.Scene;
using Game.Gui.Component;
using Game.Gui.Panel;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// The init level's SceneGlobal object, as far as the models' messages reach it: the main scene with its
    /// system panels on blank child objects (no art, no tweens), the widgets that the message, hint and
    /// collider calls touch, and the system messages read from the sysmsg table.
    /// </summary>
    public static class GlobalScene
    {
        public static SceneGlobal Build()
        {
            var root = new GameObject("SceneGlobal");
            root.SetActive(false);
            var global = root.AddComponent<SceneGlobal>();
            Set(global, typeof(SceneBase), "_type", SceneType.Main);
            Set(global, "_panelTransitions", Child(root, "panel_transitions").AddComponent<PanelTransitions>());
            Set(global, "_panelTransitions2", Child(root, "panel_transitions2").AddComponent<PanelTransitions2>());
            Set(global, "_panelTransitions3", Child(root, "panel_transitions3").AddComponent<PanelTransitions3>());
            Set(global, "_panelConnecting", Child(root, "panel_connecting").AddComponent<PanelConnecting>());
            Set(global, "_panelChangeNotice", Child(root, "panel_change_notice").AddComponent<PanelChangeNotice>());

            GameObject sysMsgGo = Child(root, "panel_sysmsg");
            var sysMsg = sysMsgGo.AddComponent<PanelSysMsg>();
            Set(sysMsg, "_labelContent", Label(sysMsgGo, "content"));
            foreach (string side in new[] { "Left", "Middle", "Right" })
            {
                GameObject button = Child(sysMsgGo, side.ToLowerInvariant());
                Set(sysMsg, "_" + side.ToLowerInvariant() + "Btn", button.AddComponent<UIButton>());
                Set(sysMsg, "_label" + side + "Btn", Label(button, "label"));
            }
            Set(sysMsg, "_closeBtn", Child(sysMsgGo, "close").AddComponent<UIButton>());
            Set(global, "_panelSysMsg", sysMsg);

            GameObject hintGo = Child(root, "panel_achievement_hint");
            var hint = hintGo.AddComponent<PanelAchievementHint>();
            Set(hint, "_message", Child(hintGo, "message").AddComponent<UILabel>());
            Set(global, "_panelAchievementHint", hint);

            Set(global, "_boxcollider", root.AddComponent<BoxCollider>());
            Set(global, "_fxPoint", Child(root, "fx_point").transform);
            Child(root, "anchor_center").AddComponent<UIAnchor>().side = UIAnchor.Side.Center;
            root.SetActive(true);
            return global;
        }

        /// <summary>The text of the system message on show, or null when none is.</summary>
        public static string ShownMessage(SceneGlobal global)
        {
            var sysMsg = (PanelSysMsg)Get(global, "_panelSysMsg");
            return sysMsg.IsActive ? ((UILabelString)Get(sysMsg, "_labelContent")).GetComponent<UILabel>().text : null;
        }

        /// <summary>The text the achievement hint shows or last showed.</summary>
        public static string HintMessage(SceneGlobal global)
        {
            return ((UILabel)Get(Get(global, "_panelAchievementHint"), "_message")).text;
        }

        /// <summary>Presses the message's middle button and steps until the panel has closed.</summary>
        public static void Confirm(SceneGlobal global)
        {
            var sysMsg = (PanelSysMsg)Get(global, "_panelSysMsg");
            var button = (UIButton)Get(sysMsg, "_middleBtn");
            UIEventListener.Get(button.gameObject).onClick(button.gameObject);
            EngineHost.RunUntil(() => false, 0.5f);
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        private static UILabelString Label(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<UILabel>();
            return go.AddComponent<UILabelString>();
        }

        private static void Set(object target, string field, object value)
        {
            Set(target, target.GetType(), field, value);
        }

        private static void Set(object target, Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
