// Stand-in for the game's server: the Shop module (index 59), shop lists with stock, buying for a currency, and gacha draws.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    /// <summary>One product of a shop: the item and how many of it, its price and how many are left.</summary>
    public sealed class ShopProduct
    {
        public uint Id;
        public uint ItemId;
        public uint ItemAmount = 1;
        /// <summary>The backpack (BackpackType 1 to 3) the item goes into.</summary>
        public int BackpackType = 1;
        /// <summary>CurrencyType 1 Gem, 2 Gold, 3 FPoint.</summary>
        public uint CurrencyType;
        public uint Price;
        public uint Stock;
    }

    /// <summary>One gacha: its price for one draw and for ten, and the items it draws from.</summary>
    public sealed class Gacha
    {
        public uint CurrencyType;
        public uint PriceOne;
        public uint PriceTen;
        public uint[] Items;
        public int BackpackType = 1;
    }

    public sealed partial class PlayerState
    {
        /// <summary>Products by ShopId (1 Global, the mall; 2 Map, the store of the routine's store day).</summary>
        public Dictionary<uint, List<ShopProduct>> Shops = new Dictionary<uint, List<ShopProduct>>
        {
            { 1, new List<ShopProduct> { new ShopProduct { Id = 101, ItemId = 1001, CurrencyType = 1, Price = 100, Stock = 99 } } },
            { 2, new List<ShopProduct> { new ShopProduct { Id = 201, ItemId = 2001, CurrencyType = 2, Price = 50, Stock = 5 } } },
        };

        /// <summary>Gachas by id (the mall's draws).</summary>
        public Dictionary<uint, Gacha> Gachas = new Dictionary<uint, Gacha>
        {
            { 1, new Gacha { CurrencyType = 1, PriceOne = 30, PriceTen = 270, Items = new uint[] { 1001, 1002, 1003 } } },
        };

        private readonly Random _draws = new Random();

        public uint Draw(Gacha gacha)
        {
            return gacha.Items[_draws.Next(gacha.Items.Length)];
        }
    }

    public static partial class PlayerModules
    {
        private const uint ShopBuyError = 0x01;
        /// <summary>ShopId.Clothes, the shop the dressing room opens: its products are outfits.</summary>
        private const uint ShopIdClothes = 4;

        private const uint ShopNotInShopList = 1;
        private const uint ShopNotEnoughAmount = 2;
        private const uint ShopWrongPrice = 3;
        private const uint ShopWrongCurrencyType = 4;
        private const uint ShopNotEnoughMoney = 5;
        private const uint ShopWrongShopId = 8;
        private const uint ShopBackpackOverflow = 9;

        private const uint GachaNotEnable = 1;
        private const uint GachaNotEnoughMoney = 2;
        private const uint GachaWrongPickupType = 3;
        private const uint GachaBackpackOverflow = 4;

        // Shop: OpenReq 0x01 [shopId] -> 0x02 [errno, shopId] [{"n": [productId, left], ...}] (an unknown shop: errno BuyError);
        // BuyReq 0x03 [shopId, productId, currencyType, unit price, amount] -> 0x04 [errno, buyErrno, shopId, productId, left]
        // [reward actions]; GachaReq 0x05 [gachaId, pickupType 1 one, 2 ten] -> 0x06 [errno, gachaErrno, item ids...].
        // Bought and drawn items go into the backpack, each pushed as a backpack change; an outfit of the clothes shop
        // joins the owned outfits at level 1 instead, pushed as the outfit list. The balance push follows the reply.
        private static rpc.Rpc Shop(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                {
                    List<ShopProduct> products;
                    if (!p.Shops.TryGetValue(req.Ints[0], out products))
                    {
                        return Reply(req, 0x02).U32(ShopBuyError).Str();
                    }
                    string list = string.Join(",", products.Select((pr, i) => string.Format("\"{0}\":[{1},{2}]", i + 1, pr.Id, pr.Stock)));
                    return Reply(req, 0x02).U32(Success, req.Ints[0]).Str("{" + list + "}");
                }
                case 0x03:
                {
                    uint errno = Buy(p, req.Ints[0], req.Ints[1], req.Ints[2], req.Ints[3], req.Ints[4]);
                    if (errno != Success)
                    {
                        return Reply(req, 0x04).U32(Success, errno).Str();
                    }
                    ShopProduct product = p.Shops[req.Ints[0]].First(pr => pr.Id == req.Ints[1]);
                    return Reply(req, 0x04).U32(Success, Success, req.Ints[0], product.Id, product.Stock)
                        .Str(string.Format("[{{\"items\":[{{\"id\":{0},\"amount\":{1}}}]}}]", product.ItemId, product.ItemAmount * req.Ints[4]));
                }
                case 0x05:
                {
                    List<uint> items;
                    uint errno = DrawGacha(p, req.Ints[0], req.Ints[1], out items);
                    return Reply(req, 0x06).U32(new[] { Success, errno }.Concat(items).ToArray()).Str();
                }
                default:
                    return null;
            }
        }

        private static uint Buy(PlayerState p, uint shopId, uint productId, uint currencyType, uint unitPrice, uint amount)
        {
            List<ShopProduct> products;
            if (!p.Shops.TryGetValue(shopId, out products))
            {
                return ShopWrongShopId;
            }
            ShopProduct product = products.FirstOrDefault(pr => pr.Id == productId);
            if (product == null)
            {
                return ShopNotInShopList;
            }
            if (currencyType != product.CurrencyType)
            {
                return ShopWrongCurrencyType;
            }
            if (unitPrice != product.Price)
            {
                return ShopWrongPrice;
            }
            if (amount == 0 || product.Stock < amount)
            {
                return ShopNotEnoughAmount;
            }
            if (p.Balance(currencyType) < (long)product.Price * amount)
            {
                return ShopNotEnoughMoney;
            }
            if (shopId == ShopIdClothes)
            {
                // A rebuy levels the owned outfit up, and the reply names it as levelled up.
                uint level;
                bool owned = p.OwnedClothes.TryGetValue(product.ItemId, out level);
                p.OwnedClothes[product.ItemId] = level + 1;
                p.Push(ClothesList(p, new rpc.Rpc { index = 14 }.U32(0x02).U64(0), owned ? product.ItemId : 0));
            }
            else if (GiveItemPushed(p, product.BackpackType, new BackpackItem { Iid = product.ItemId, Amount = product.ItemAmount * amount }) == 0)
            {
                return ShopBackpackOverflow;
            }
            p.Withdraw(currencyType, (long)product.Price * amount);
            product.Stock -= amount;
            return Success;
        }

        private static uint DrawGacha(PlayerState p, uint gachaId, uint pickupType, out List<uint> items)
        {
            items = new List<uint>();
            Gacha gacha;
            if (!p.Gachas.TryGetValue(gachaId, out gacha))
            {
                return GachaNotEnable;
            }
            if (pickupType != 1 && pickupType != 2)
            {
                return GachaWrongPickupType;
            }
            int count = pickupType == 1 ? 1 : 10;
            uint price = pickupType == 1 ? gacha.PriceOne : gacha.PriceTen;
            if (p.Balance(gacha.CurrencyType) < price)
            {
                return GachaNotEnoughMoney;
            }
            if (p.BackpackCapacities[gacha.BackpackType - 1] - p.BackpackItems[gacha.BackpackType - 1].Count < count)
            {
                return GachaBackpackOverflow;
            }
            for (int i = 0; i < count; i++)
            {
                items.Add(p.Draw(gacha));
                GiveItemPushed(p, gacha.BackpackType, new BackpackItem { Iid = items[i] });
            }
            p.Withdraw(gacha.CurrencyType, price);
            return Success;
        }
    }
}
