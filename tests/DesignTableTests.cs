/*
 * Checks design tables against DesignUtil and DesignTableManager. The attribute scan must match
 * the tagged file-name constants and give ScriptableObject table types that report their own file
 * name. A full preload must load the table files written to Resources and leave the other tables
 * absent.
 */
using System.Linq;
using System.Reflection;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The rules the design tables rest on: DesignUtil finds each table by its [GameDesignTable] file name, and
    // DesignTableManager loads them into rows by id, dropping what it can't load.
    public class DesignTableTests : FreshEngine
    {
        [Fact]
        public void EveryTaggedFileNameMapsToItsTableType()
        {
            // The DesignFileName constants tagged with GameDesignTableAttribute are the expected
            // set, and the scan must find as many, keyed by file name.
            var tagged = typeof(DesignFileName).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.GetCustomAttribute<GameDesignTableAttribute>() != null).ToList();
            var found = DesignUtil.ScanGameDesignTableAttributes();

            Assert.Equal(tagged.Count, found.Count);
            Assert.Equal(typeof(CommercialDesignTable), found[DesignFileName.DESIGN_COMMERCIAL]);
            Assert.Equal(typeof(PushNotificationDesignTable), found[DesignFileName.DESIGN_PUSH_NOTIFICATION]);
            // Assignability is checked first because CreateInstance logs an error and returns null
            // for a type that is not a concrete ScriptableObject, and the cast that follows needs
            // a real instance.
            Assert.All(found, f => Assert.True(typeof(ScriptableObject).IsAssignableFrom(f.Value), f.Key));
            // Each table names, in its warnings and in the rows it packs, the file it is loaded from.
            Assert.All(found, f => Assert.Equal(f.Key, ((IPackDesignTable)ScriptableObject.CreateInstance(f.Value)).GetFileName()));
        }

        [Fact]
        public void PreloadingAllLoadsTheTablesThereAndDropsTheMissingOnes()
        {
            DesignTables.Write(DesignFileName.DESIGN_SYSMSG, typeof(SysMsgDesignTable),
                new[] { new SysMsgDesignData { id = 5, text = "Wait a moment" } });
            DesignTables.Write(DesignFileName.DESIGN_CHARACTER, typeof(CharacterDesignTable),
                new[] { new CharacterDesignData { id = 2, sdDefaultClothes = 7 } });
            DesignTableManager manager = SingletonBase<DesignTableManager>.Instance;

            manager.PreloadAllDesignTable();
            Assert.True(EngineHost.RunUntil(() => manager.Ready, 10f));

            // Only the two files written above count toward the preload total; tables with no file
            // are dropped.
            Assert.Equal(2, manager.NeedPreloadTotal);
            Assert.Equal("Wait a moment", manager.GetDesignTable<SysMsgDesignTable>().GetDesignData(5).text);
            CharacterDesignTable characters = manager.GetDesignTable<CharacterDesignTable>();
            Assert.Equal(7, characters.GetDefaultSdClothesID(2));
            // An id with no row gives 0.
            Assert.Equal(0, characters.GetDefaultSdClothesID(3));
            // A table with no file is null whether it is asked for by type or by file name.
            Assert.Null(manager.GetDesignTable<CommercialDesignTable>());
            Assert.Null(manager.GetDesignTable(DesignFileName.DESIGN_COMMERCIAL));
        }
    }
}
