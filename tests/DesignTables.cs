using System;
using System.Collections;
using System.IO;
using Game.Core.Common;
using Game.Core.Form;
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
        /// <summary>A fresh data folder for PlayerPrefs and Resources; Forget gives the default back.</summary>
        public static void UseFreshDataPath()
        {
            EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "titan-tests", Guid.NewGuid().ToString("N"));
        }

        public static void Forget()
        {
            EngineHost.DataPath = null;
        }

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
    }
}
