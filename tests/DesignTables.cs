using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Common;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Design tables as the game loads them when no asset bundle maps a table: DesignTableManager asks for
    /// "design/json_pack/&lt;file&gt;", which the engine stand-in reads from &lt;DataPath&gt;/Resources as one asset JSON.
    /// </summary>
    public static class DesignTables
    {
        /// <summary>Writes the table asset: its type and its serialized rows.</summary>
        public static void Write(string fileName, Type tableType, IEnumerable rows)
        {
            var asset = new JObject
            {
                ["type"] = tableType.FullName,
                ["fields"] = new JObject { ["_designList"] = JArray.FromObject(rows) },
            };
            string file = Path.Combine(EngineHost.DataPath, "Resources", FormPathDefine.JSONPACKROOT, fileName + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, asset.ToString(Formatting.None));
        }

        /// <summary>Has DesignTableManager load the tables and steps frames until it is ready.</summary>
        public static void Load(params string[] fileNames)
        {
            var manager = SingletonBase<DesignTableManager>.Instance;
            foreach (string fileName in fileNames)
            {
                manager.AddPreloadDesignTable(fileName);
            }
            Assert.True(EngineHost.RunUntil(() => manager.Ready, 10f), "design tables not loaded");
        }

        /// <summary>Writes one table and loads it.</summary>
        public static void Install(string fileName, Type tableType, IEnumerable rows)
        {
            Write(fileName, tableType, rows);
            Load(fileName);
        }

        /// <summary>The item table with these rows and the refine tables an item reads, without rows.</summary>
        public static void Items(params ItemDesignData[] rows)
        {
            Write(DesignFileName.DESIGN_ITEM, typeof(ItemDesignTable), rows);
            Write(DesignFileName.DESIGN_REFINEOTHER, typeof(RefineOtherDesignTable), new RefineOtherDesignData[0]);
            Write(DesignFileName.DESIGN_REFINE_ABILITY, typeof(RefineAbilityDesignTable), new RefineAbilityDesignData[0]);
            Load(DesignFileName.DESIGN_ITEM, DesignFileName.DESIGN_REFINEOTHER, DesignFileName.DESIGN_REFINE_ABILITY);
        }

        public static ItemDesignData Item(int id, Game.Backpack.ItemType type, int attack = 0)
        {
            return new ItemDesignData { id = id, type = (int)type, attack = attack, maxLevel = 10 };
        }

        /// <summary>A row for every system message, reading as the name of its SysMsgID unless texts gives it other text.</summary>
        public static IEnumerable<SysMsgDesignData> SysMsgs(IDictionary<SysMsgID, string> texts = null)
        {
            return Enum.GetValues(typeof(SysMsgID)).Cast<SysMsgID>().Distinct().Select(id => new SysMsgDesignData
            {
                id = (int)id, text = texts != null && texts.ContainsKey(id) ? texts[id] : id.ToString(),
            });
        }
    }
}
