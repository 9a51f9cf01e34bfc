using System.Collections.Generic;
using System.Reflection;
using Game.Common;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Table;
using Game.Gui.Component;
using Game.Gui.Panel;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The init level's SceneGlobal as the host's level builder makes it, and what a player reads and presses on its
    /// system panels.
    /// </summary>
    public static class GlobalScene
    {
        /// <summary>
        /// Loads the sysmsg table that its messages read (see DesignTables.SysMsgs), builds and wakes SceneGlobal and
        /// steps frames until it is ready.
        /// </summary>
        public static SceneGlobal Build(IDictionary<SysMsgID, string> texts = null)
        {
            DesignTables.Install(DesignFileName.DESIGN_SYSMSG, typeof(SysMsgDesignTable), DesignTables.SysMsgs(texts));
            GameObject root = Levels.Global();
            root.SetActive(true);
            var global = root.GetComponent<SceneGlobal>();
            Assert.True(EngineHost.RunUntil(() => global.IsReady, 10f), "SceneGlobal not ready");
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

        /// <summary>Presses the "left", "middle" or "right" button of the message on show and steps half a second.</summary>
        public static void Press(SceneGlobal global, string button)
        {
            GameObject go = ((UIButton)Get(Get(global, "_panelSysMsg"), "_" + button + "Btn")).gameObject;
            UIEventListener.Get(go).onClick(go);
            EngineHost.RunUntil(() => false, 0.5f);
        }

        /// <summary>Presses the message's middle button.</summary>
        public static void Confirm(SceneGlobal global)
        {
            Press(global, "middle");
        }

        /// <summary>A private field of the object, as the engine's serialized references are read.</summary>
        internal static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
