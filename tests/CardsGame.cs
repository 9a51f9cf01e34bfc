using System;
using System.Linq;
using System.Reflection;
using Game.Common;
using Game.Core.Async;
using Game.Core.Scene;
using Game.Gui.Panel;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// A logged-in game for the card, backpack and clothes jobs: the design tables a test needs, loaded the way
    /// the game loads them (see DesignTables), SceneGlobal's messages, and a request a test waits on.
    /// </summary>
    public abstract class CardsGame : LoggedInGame
    {
        protected CardsGame()
        {
            DesignTables.UseFreshDataPath();
        }

        public override void Dispose()
        {
            base.Dispose();
            DesignTables.Forget();
        }

        /// <summary>The item table with these rows and the refine tables an item reads, without rows.</summary>
        protected static void Items(params ItemDesignData[] rows)
        {
            DesignTables.Write(DesignFileName.DESIGN_ITEM, typeof(ItemDesignTable), rows);
            DesignTables.Write(DesignFileName.DESIGN_REFINEOTHER, typeof(RefineOtherDesignTable), new RefineOtherDesignData[0]);
            DesignTables.Write(DesignFileName.DESIGN_REFINE_ABILITY, typeof(RefineAbilityDesignTable), new RefineAbilityDesignData[0]);
            DesignTables.Load(DesignFileName.DESIGN_ITEM, DesignFileName.DESIGN_REFINEOTHER, DesignFileName.DESIGN_REFINE_ABILITY);
        }

        protected static ItemDesignData Item(int id, Game.Backpack.ItemType type, int attack = 0)
        {
            return new ItemDesignData { id = id, type = (int)type, attack = attack, maxLevel = 10 };
        }

        /// <summary>
        /// The init level's SceneGlobal (see GlobalScene) for the models' messages, each reading as the name of its
        /// SysMsgID.
        /// </summary>
        protected static SceneGlobal Global()
        {
            DesignTables.Write(DesignFileName.DESIGN_SYSMSG, typeof(SysMsgDesignTable), Enum.GetValues(typeof(SysMsgID))
                .Cast<SysMsgID>().Distinct().Select(id => new SysMsgDesignData { id = (int)id, text = id.ToString() }));
            DesignTables.Load(DesignFileName.DESIGN_SYSMSG);
            SceneGlobal global = GlobalScene.Build();
            Until(() => global.IsReady, "SceneGlobal");
            return global;
        }

        /// <summary>Presses the "left", "middle" or "right" button of the message on show.</summary>
        protected static void Press(SceneGlobal global, string button)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var sysMsg = (PanelSysMsg)typeof(SceneGlobal).GetField("_panelSysMsg", flags).GetValue(global);
            var go = ((UIButton)typeof(PanelSysMsg).GetField("_" + button + "Btn", flags).GetValue(sysMsg)).gameObject;
            UIEventListener.Get(go).onClick(go);
            EngineHost.RunUntil(() => false, 0.5f);
        }

        /// <summary>Steps frames until the request is done and returns it.</summary>
        protected static T Done<T>(T op) where T : AsyncOpBase
        {
            Until(() => op.IsDone, op.GetType().Name);
            return op;
        }
    }
}
