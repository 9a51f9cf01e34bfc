/*
 * Seeds the server player with thirteen basic attributes, level, rank, finale count and one
 * carried weapon. It then fetches backpack, attributes, common info and achievements in that order
 * and checks what PlayerAttrs and PlayerCommonInfo report.
 */
using Game.Backpack;
using Game.Backpack.Stash;
using Game.Play;
using Game.Play.Attrs;
using Xunit;
using static Tests.DesignTables;

namespace Tests
{
    // Job: the character profile. SubSceneCharInfo shows PlayerAttrs' basic and battle attributes (the server's
    // values with the carried equipment's bonus) and PlayerCommonInfo's level, rank and achievement counts.
    public class CharInfoTests : LoggedInGame
    {
        [Fact]
        public void ProfileShowsTheServersAttributesWithTheCarriedEquipmentsBonus()
        {
            uint[] attrs = { 50, 40, 30, 20, 10, 10, 10, 10, 10, 10, 20, 10, 150 };
            attrs.CopyTo(ServerPlayer.BasicAttrs, 0);
            ServerPlayer.Level = 3;
            ServerPlayer.Rank = 2;
            ServerPlayer.FinaleCount = 2;
            ServerPlayer.GiveItem(1, new global::Server.BackpackItem { Iid = 501 });
            // Puts backpack item 1 in the weapon slot of carry set 0; the design table below
            // defines item 501 as a weapon worth 12.
            ServerPlayer.BackpackCarries[0][(int)ItemType.Weapon] = 1;
            Items(Item(501, ItemType.Weapon, 12));
            Player player = Player.Instance;
            Done(player.PlayerBackpack.SendBackpackReq());
            Assert.Null(Done(player.PlayerAttrs.SendAttrsReq()).Error);
            Done(player.PlayerCommonInfo.SendCommonInfoReq());
            Done(player.PlayerCommonInfo.SendAchievementInfoReq());

            PlayerAttrs shown = player.PlayerAttrs;
            Assert.Equal(50, shown.GetOriginalBasicAttr(BasicAttrType.Strength));
            // Basic attributes get no equipment bonus: the strength difference is 0.
            Assert.Equal(0, shown.GetBasicAttr(BasicAttrType.Strength) - shown.GetOriginalBasicAttr(BasicAttrType.Strength));
            Assert.Equal(100, shown.GetBasicAttr(BasicAttrType.Fatigue));
            // Attack comes from three basic attributes: (50 + 30 + 20) / 10 = 10 from the server,
            // 10 + 12 = 22 with the weapon.
            Assert.Equal((50 + 30 + 20) / 10, shown.GetOriginalBattleAttr(BattleAttrType.Attack));
            Assert.Equal((50 + 30 + 20) / 10 + 12, shown.GetBattleAttr(BattleAttrType.Attack));
            Assert.Equal((10 + 20 + 40) / 10, shown.GetBattleAttr(BattleAttrType.Precision));
            Assert.Equal(3, player.PlayerCommonInfo.Level);
            Assert.Equal(2, player.PlayerCommonInfo.Rank);
            Assert.Equal(2, player.PlayerCommonInfo.FinaleCount);

            VrItem sword = player.PlayerBackpack.GetEquipmentCarries()[(int)ItemType.Weapon];
            // Taking the weapon off brings Attack back to 10, so the bonus follows the current
            // carry rather than a value fixed at load.
            player.PlayerBackpack.ChagneEquipmentCarry(sword, (int)ItemType.Weapon, false);
            Assert.Equal((50 + 30 + 20) / 10, shown.GetBattleAttr(BattleAttrType.Attack));
        }
    }
}
