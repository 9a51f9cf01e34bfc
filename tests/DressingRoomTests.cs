/*
 * Runs the dressing room's outfit flow against the server model; both tests start from the state
 * the constructor builds. That state has items 1 and 7 as clothes linked to cloth rows 11 and 17
 * for character 2, character 2 set on the server, and an inactive dressing room as the current
 * scene. The first test lists the owned outfits, buys outfit 7 twice in the clothes shop and wears
 * it; the second asks to wear an outfit not owned. Each step waits with Done or Until, then checks
 * both PlayerClothes and the ServerPlayer record.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Backpack;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using Game.Play.Clothes;
using Game.Play.Currency;
using Game.Play.Shop;
using Game.Scene.SubScene;
using Server;
using UnityEngine;
using Xunit;
using static Tests.DesignTables;

namespace Tests
{
    // Job: the dressing room. SubSceneDressingRoom lists PlayerClothes' owned outfits, opens the clothes shop
    // (PlayerShop, ShopId.Clothes; a rebuy levels the outfit up) and changes the worn one; the outfit list's reply looks
    // at the current scene for level-up notices, so the test makes the dressing room (not woken: it has no prefab here)
    // the current scene.
    public class DressingRoomTests : LoggedInGame
    {
        public DressingRoomTests()
        {
            // foreignId ties each item to a cloth row in the table installed next: item 1 to cloth
            // 11 and item 7 to cloth 17, which ClothesList[1].ClothesId later reads back as 17.
            Items(new ItemDesignData { id = 1, type = (int)ItemType.Clothes, foreignId = 11, maxLevel = 3 },
                new ItemDesignData { id = 7, type = (int)ItemType.Clothes, foreignId = 17, maxLevel = 3 });
            DesignTables.Install(DesignFileName.DESIGN_CLOTH, typeof(ClothDesignTable),
                new[] { new ClothDesignData { id = 11, charID = 2 }, new ClothDesignData { id = 17, charID = 2 } });
            // Character 2 is set before any list is read, so the outfits shown belong to the
            // character both cloth rows name; the assert fails the setup if the server refuses it.
            Assert.Null(Done(Player.Instance.PlayerCommonInfo.SendSetNewCharacterReq(2)).Error);
            var room = new GameObject("dressing_room");
            room.SetActive(false);
            SceneManager.Instance.RegisterCurScene(room.AddComponent<SubSceneDressingRoom>());
        }

        [Fact]
        public void DressingRoomListsTheCharactersOutfitAndTheOneBoughtTwiceAtLevelTwoAndChangesTheWornOne()
        {
            PlayerClothes clothes = Player.Instance.PlayerClothes;
            // Both event types go into one list in arrival order, so events.Last() at the end is
            // the latest change event.
            var events = new List<ClothesEvent>();
            clothes.Event.AddListener(ClothesEventType.CLOTHES_UPDATE, events.Add);
            clothes.Event.AddListener(ClothesEventType.CLOTHES_ON_CHANGE, events.Add);

            // The first list reply raises just one event, an update, with only item 1 owned and
            // worn.
            Assert.Null(Done(clothes.SendClothesReq()).Error);
            Assert.Equal(ClothesEventType.CLOTHES_UPDATE, Assert.Single(events).EventType);
            Assert.Equal(new[] { 1 }, clothes.ClothesList.Select(c => c.ItemId));
            Assert.Equal(1, clothes.CurClothesItemId);
            // Counts requests with index 13 from here on; the test ends by requiring exactly one.
            int asked = 0;
            Server.RequestReceived += r => { if (r.index == 13) asked++; };

            // 200 gems pay for exactly two buys at 100 each: 200 − 100 − 100 = 0, the server
            // balance checked after the second buy.
            ServerPlayer.Balances[(uint)CurrencyType.Gem] = 200;
            ServerPlayer.Shops[(uint)ShopId.Clothes] =
                new List<ShopProduct> { new ShopProduct { Id = 401, ItemId = 7, CurrencyType = 1, Price = 100, Stock = 9 } };
            DesignTables.Install(DesignFileName.DESIGN_SHOP, typeof(ShopDesignTable),
                new[] { new ShopDesignData { id = 401, shopID = (int)ShopId.Clothes, itemID = 7, currentyType = 1, value = 100 } });
            GlobalScene.Build();
            PlayerShop shop = Player.Instance.PlayerShop;
            Done(shop.SendOpenShopReq((int)ShopId.Clothes));
            Assert.Null(Done(shop.SendBuyReq((int)ShopId.Clothes, 401, (int)CurrencyType.Gem, 100, 1)).Error);
            // Until waits for the level to reach 1, after which the list request is already done
            // on return.
            Until(() => clothes.GetClothesLevel(7) == 1, "the outfit bought");
            Assert.True(clothes.SendClothesReq().IsDone);
            Assert.Equal(new[] { 1, 7 }, clothes.ClothesList.Select(c => c.ItemId));
            Assert.Equal(17, clothes.ClothesList[1].ClothesId);
            // The bought outfit stays out of the server's backpack bucket 0 and shows up only in
            // the outfit list.
            Assert.Empty(ServerPlayer.BackpackItems[0]);
            // Buying item 7 again raises its level to 2 rather than adding a second entry, and
            // spends the last 100 gems.
            Assert.Null(Done(shop.SendBuyReq((int)ShopId.Clothes, 401, (int)CurrencyType.Gem, 100, 1)).Error);
            Until(() => clothes.GetClothesLevel(7) == 2, "the outfit bought again, levelled up");
            Assert.Equal(0, ServerPlayer.Balance((uint)CurrencyType.Gem));

            // The change event carries the new item id as its value, and the client and the server
            // both move to item 7.
            Assert.Null(Done(clothes.SendChangeClothesReq(7)).Error);
            Assert.Equal(7, events.Last().Value);
            Assert.Equal(7, clothes.CurClothesItemId);
            Assert.Equal(7u, ServerPlayer.ClothesId);
            Assert.Equal(1, asked);
        }

        [Fact]
        public void AnOutfitNotOwnedIsRefusedWithAMessageAndTheWornOneStays()
        {
            SceneGlobal global = GlobalScene.Build();
            PlayerClothes clothes = Player.Instance.PlayerClothes;
            Done(clothes.SendClothesReq());
            object shown = null;
            clothes.Event.AddListener(ClothesEventType.CLOTHES_ON_CHANGE, e => shown = e.Value);

            // Item 9 isn't owned, so the request fails with RPC_UNKNOWN_ERROR and the global scene
            // shows the reason text. The change event still fires, carrying item 1, which stays
            // worn on both sides.
            var req = Done(clothes.SendChangeClothesReq(9));
            Assert.Equal(ClothesExceptionNo.RPC_UNKNOWN_ERROR, req.Error.No);
            Assert.Equal("DoesntOwnClothes", GlobalScene.ShownMessage(global));
            Assert.Equal(1, shown);
            Assert.Equal(1, clothes.CurClothesItemId);
            Assert.Equal(1u, ServerPlayer.ClothesId);
        }
    }
}
