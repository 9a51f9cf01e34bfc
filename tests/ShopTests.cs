using System;
using System.Collections.Generic;
using System.Linq;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using Game.Play.Currency;
using Game.Play.Shop;
using Xunit;

namespace Tests
{
    // Jobs: the mall (open a shop, buy, gacha) and the routine's store day, which opens the same shop model:
    // PlayerShop's requests to the stand-in's Shop module, the list, buy and gacha replies, and the balance
    // pushes that follow. The mall's panel starts at PlayerShop, which it calls.
    public class ShopTests : LoggedInGame
    {
        const int Mall = (int)ShopId.Global;
        const int Store = (int)ShopId.Map;

        readonly PlayerShop _shop;
        readonly PlayerCurrency _currency;

        /// <summary>
        /// Row 101 sells item 1001 in shop 1 for 100 of currency 1, and row 201 sells item 2001 in
        /// shop 2 for 50 of currency 2. The balance fetch makes the client start at 500 gems and
        /// 300 gold.
        /// </summary>
        public ShopTests()
        {
            _shop = Player.Instance.PlayerShop;
            _currency = Player.Instance.PlayerCurrency;
            ServerPlayer.Balances[(uint)CurrencyType.Gem] = 500;
            ServerPlayer.Balances[(uint)CurrencyType.Gold] = 300;
            Shop(new ShopDesignData { id = 101, shopID = 1, itemID = 1001, currentyType = 1, value = 100 },
                new ShopDesignData { id = 201, shopID = 2, itemID = 2001, currentyType = 2, value = 50 });
            Done(_currency.SendBalanceRpcRequest(CurrencyType.Gem, CurrencyType.Gold), "the balances");
        }

        /// <summary>Writes the shop table; the first Open loads it, so a test may write its own before.</summary>
        static void Shop(params ShopDesignData[] rows)
        {
            DesignTables.Write(DesignFileName.DESIGN_SHOP, typeof(ShopDesignTable), rows);
        }

        ShopEvent Open(int shopId, out ShopRpcReq req)
        {
            // Loading on each Open picks up a table that a test wrote after the constructor.
            DesignTables.Load(DesignFileName.DESIGN_SHOP);
            ShopEvent listed = null;
            // Keeps the last SET_LIST_COMPLETE raised; if the reply raises none, Open returns
            // null.
            _shop.Event.AddListener(ShopEventType.SET_LIST_COMPLETE, e => listed = e);
            req = Done(_shop.SendOpenShopReq(shopId), "the list of shop " + shopId);
            return listed;
        }

        ShopEvent Buy(int shopId, int productId, int currencyType, int price)
        {
            ShopEvent reply = null;
            // Held in a variable so it can be removed afterwards; each Buy then leaves no listener
            // behind.
            Action<ShopEvent> listener = e => reply = e;
            _shop.Event.AddListener(ShopEventType.BUY_REPLY, listener);
            ShopRpcReq req = Done(_shop.SendBuyReq(shopId, productId, currencyType, price, 1), "the buy reply");
            _shop.Event.RemoveListener(ShopEventType.BUY_REPLY, listener);
            // The request itself succeeds even for a refused buy; the refusal is only in the
            // event's buyErrno.
            Assert.Null(req.Error);
            return reply;
        }

        [Fact]
        public void MallListsItsProductsAndABuyTakesThePriceAndLowersTheStock()
        {
            DesignTables.Items(DesignTables.Item(1001, Game.Backpack.ItemType.Weapon));
            Done(Player.Instance.PlayerBackpack.SendBackpackReq()); // as the login loads it
            ShopRpcReq open;
            Assert.Equal(Mall, Open(Mall, out open).shopID);
            Assert.Null(open.Error);
            ProductInfo product = _shop.ShopList[Mall][101];
            Assert.Equal(1001, product.itemID);
            Assert.Equal(100, product.price);
            Assert.Equal(99, product.nowItemAmount);

            // A good buy shows its reward on SceneGlobal's change notice, then raises the reply; the balance push follows.
            GlobalScene.Build();
            Assert.Equal(ShopBuyErrno.Success, Buy(Mall, 101, product.currencyType, product.price).buyErrno);
            // 500 − 100 = 400 gems, which reaches the client as a push after the reply.
            Until(() => _currency.Balance(CurrencyType.Gem) == 400, "the gem push");
            Assert.Equal(98, product.nowItemAmount);
            Assert.Equal(400, ServerPlayer.Balance((uint)CurrencyType.Gem));
            Assert.Equal(98u, ServerPlayer.Shops[Mall][0].Stock);
            Until(() => Player.Instance.PlayerBackpack.GetItemCount(1001) == 1, "the item in the backpack");
        }

        [Fact]
        public void StoreDayListsTheStoreForGoldAndASoldOutProductIsRefused()
        {
            // Stock 0 makes the buy fail with NotEnoughAmount and an rpAmount of −1, and no gold
            // is taken.
            ServerPlayer.Shops[Store][0].Stock = 0;
            ShopRpcReq open;
            Assert.Equal(Store, Open(Store, out open).shopID);
            ProductInfo product = _shop.ShopList[Store][201];
            Assert.Equal((int)CurrencyType.Gold, product.currencyType);
            Assert.Equal(0, product.nowItemAmount);

            ShopEvent reply = Buy(Store, 201, product.currencyType, product.price);
            Assert.Equal(ShopBuyErrno.NotEnoughAmount, reply.buyErrno);
            Assert.Equal(-1, reply.rpAmount);
            Assert.Equal(300, _currency.Balance(CurrencyType.Gold));
            Assert.Equal(300, ServerPlayer.Balance((uint)CurrencyType.Gold));
        }

        [Fact]
        public void ARefusedBuyComesBackWithItsErrnoAndTakesNothing()
        {
            ShopRpcReq open;
            Open(Mall, out open);
            // The four refusals, in order: a price of 90 instead of 100, gold instead of gems, an
            // unlisted product 999, and a server balance of 99 against a price of 100.
            Assert.Equal(ShopBuyErrno.WrongPrice, Buy(Mall, 101, (int)CurrencyType.Gem, 90).buyErrno);
            Assert.Equal(ShopBuyErrno.WrongCurrencyType, Buy(Mall, 101, (int)CurrencyType.Gold, 100).buyErrno);
            Assert.Equal(ShopBuyErrno.NotInShopList, Buy(Mall, 999, (int)CurrencyType.Gem, 100).buyErrno);
            ServerPlayer.Balances[(uint)CurrencyType.Gem] = 99;
            Assert.Equal(ShopBuyErrno.NotEnoughMoney, Buy(Mall, 101, (int)CurrencyType.Gem, 100).buyErrno);

            Assert.Equal(99u, ServerPlayer.Shops[Mall][0].Stock);
            Assert.Equal(99, _shop.ShopList[Mall][101].nowItemAmount);
            // The client still shows 500 because the server balance of 99 was set directly, with
            // no push.
            Assert.Equal(500, _currency.Balance(CurrencyType.Gem));
            Assert.Empty(ServerPlayer.BackpackItems[0]);
        }

        [Fact]
        public void AnUnknownShopAnswersTheListEventWithShopZeroAndAnRpcError()
        {
            ShopRpcReq open;
            // An unknown shop still raises the list event, but with shopID 0 and an RPC error on
            // the request.
            Assert.Equal(0, Open(9, out open).shopID);
            Assert.Equal(ShopExceptionNo.RPC_UNKNOWN_ERROR, open.Error.No);
            Assert.False(_shop.ShopList.ContainsKey(9));
        }

        [Fact]
        public void TheListTakesTheSalePriceAndLeavesOutProductsTheDesignTableLacks()
        {
            // The rewritten table holds only row 103, so 101 is dropped from the list. Its price
            // becomes the sale 80 while value stays 100.
            Shop(new ShopDesignData { id = 103, shopID = 1, itemID = 1003, currentyType = 1, value = 100, sale = 80 });
            ServerPlayer.Shops[Mall].Add(new global::Server.ShopProduct { Id = 103, ItemId = 1003, CurrencyType = 1, Price = 80, Stock = 5 });

            ShopRpcReq open;
            Open(Mall, out open);
            Assert.Equal(new[] { 103 }, _shop.ShopList[Mall].Keys.ToArray());
            Assert.Equal(80, _shop.ShopList[Mall][103].price);
            Assert.Equal(100, _shop.ShopList[Mall][103].value);
        }

        [Fact]
        public void TenDrawsTakeTheTenPriceAndAShortBalanceIsRefused()
        {
            var replies = new List<ShopEvent>();
            _shop.Event.AddListener(ShopEventType.GACHA_REPLY, e => replies.Add(e));

            ShopRpcReq draw = _shop.SendGachaReq(1, PickupType.Ten);
            // Ten draws cost 500 − 230 = 270 gems, and the wait covers both the reply and the
            // balance push.
            Until(() => draw.IsDone && _currency.Balance(CurrencyType.Gem) == 230, "ten draws and the gem push");
            Assert.Null(draw.Error);
            Assert.Equal(ShopGachaErrno.Success, replies[0].gachaErrno);
            Assert.All(replies[0].pickupItems.Take(10), item => Assert.Contains((uint)item, ServerPlayer.Gachas[1].Items));
            // Only the first ten pickup entries hold items; the eleventh is 0.
            Assert.Equal(0, replies[0].pickupItems[10]);
            Assert.Equal(10, ServerPlayer.BackpackItems[0].Count);

            // 230 gems is less than the 270 needed, so the second ten-draw is refused, every entry
            // is 0 and the balance is unchanged.
            Done(_shop.SendGachaReq(1, PickupType.Ten), "the refused draws");
            Assert.Equal(ShopGachaErrno.NotEnoughMoney, replies[1].gachaErrno);
            Assert.All(replies[1].pickupItems, item => Assert.Equal(0, item));
            Assert.Equal(230, ServerPlayer.Balance((uint)CurrencyType.Gem));
            Assert.Equal(230, _currency.Balance(CurrencyType.Gem));
        }
    }
}
