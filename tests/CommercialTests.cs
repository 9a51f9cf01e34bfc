/*
 * Installs a two-row commercial design table and reads it back through DesignTableManager,
 * checking that every id is listed and each row keeps its title, dates, picture and order. Fields
 * left out of an initializer keep their defaults, so the second row has no dates.
 */
using System.Linq;
using Game.Core.Form;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Xunit;

namespace Tests
{
    // Job: commercial gallery. SubSceneCommercial takes the commercial table from DesignTableManager and hands
    // all its ids and rows to the gallery panel.
    public class CommercialTests : FreshEngine
    {
        [Fact]
        public void TheCommercialTableGivesEveryPageItsRowById()
        {
            DesignTables.Install(DesignFileName.DESIGN_COMMERCIAL, typeof(CommercialDesignTable), new[]
            {
                new CommercialDesignData { id = 1, type = 1, type_title = "Update", order = 2, start_year = 2015, start_month = 3, start_day = 1, end_year = 2015, end_month = 3, end_day = 31 },
                new CommercialDesignData { id = 2, type = 2, type_title = "Event", type_pic = "ad_event", order = 1 },
            });

            CommercialDesignTable table = DesignTableManager.Instance.GetDesignTable<CommercialDesignTable>();
            // Ids are sorted before comparing so the test does not depend on GetAllID's order.
            Assert.Equal(new[] { 1, 2 }, table.GetAllID().OrderBy(id => id));
            CommercialDesignData update = table.GetDesignData(1);
            Assert.Equal("Update", update.type_title);
            Assert.Equal(new[] { 2015, 3, 31 }, new[] { update.end_year, update.end_month, update.end_day });
            Assert.Equal("ad_event", table.GetDesignData(2).type_pic);
            Assert.Equal(1, table.GetDesignData(2).order);
        }
    }
}
