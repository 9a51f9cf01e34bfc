/*
 * Tests drive PlayerVip's status and buy requests against the game server's Vip module, with a gem
 * balance of 1000 fetched into PlayerCurrency before each test. A successful buy is checked three
 * ways: in its reply, in the later gem push and in the next status. The refusal test checks that
 * no failed buy takes gems.
 */
using System;
using Game.Play;
using Game.Play.Currency;
using Game.Play.Vip;
using Xunit;

namespace Tests
{
    // Job: VIP status and buy; PlayerVip's requests, as VipCtrl sends them, to the stand-in's Vip module; a
    // level bought for gems runs for its lifetime, and the gem push follows the reply.
    public class VipTests : LoggedInGame
    {
        /// <summary>
        /// 30 days × 86,400 s = 2,592,000 seconds, the expire value a fresh buy should report.
        /// </summary>
        static readonly long Lifetime = (long)TimeSpan.FromDays(30).TotalSeconds;

        readonly PlayerVip _vip;
        readonly PlayerCurrency _currency;

        public VipTests()
        {
            _vip = Player.Instance.PlayerVip;
            _currency = Player.Instance.PlayerCurrency;
            ServerPlayer.Balances[(uint)CurrencyType.Gem] = 1000;
            // The client's balance must start at 1000 so that the drop made by the later gem push
            // can be measured against it.
            Done(_currency.SendBalanceRpcRequest(CurrencyType.Gem), "the gem balance");
        }

        VipStatusReq Status()
        {
            VipStatusReq req = Done(_vip.SendStatusReq(), "the VIP status");
            Assert.Null(req.Error);
            return req;
        }

        VipBuyReq Buy(int level)
        {
            return Done(_vip.SendBuyReq(level), "the VIP buy");
        }

        [Fact]
        public void ABoughtLevelTakesItsGemsAndTheStatusShowsItRunning()
        {
            Assert.Empty(Status().status);

            VipBuyReq buy = Buy(2);
            Assert.Null(buy.Error);
            Assert.Equal(2, buy.level);
            // The 5-second window lets a few seconds pass between the server stamping the expiry
            // and the check.
            Assert.InRange(buy.expire, Lifetime - 5, Lifetime);
            // The gem deduction arrives as a push after the buy reply, hence the wait.
            Until(() => _currency.Balance(CurrencyType.Gem) == 1000 - VipGem.VipGem2, "the gem push");

            VipStatusReq status = Status();
            Assert.Equal(new[] { 2 }, status.status.Keys);
            // Status maps each running level to its remaining seconds as an int, so the same
            // window is applied to it.
            Assert.InRange(status.status[2], (int)Lifetime - 5, (int)Lifetime);
        }

        [Fact]
        public void AnInvalidLevelShortGemsOrARunningLevelIsRefused()
        {
            VipBuyReq invalid = Buy(4);
            Assert.Equal(VipRpcException.ERROR_RPC_INVALID_LEVEL, invalid.Error.No);
            Assert.EndsWith("invalid level: 4", invalid.Error.Message);

            // One gem below level 3's price.
            ServerPlayer.Balances[(uint)CurrencyType.Gem] = VipGem.VipGem3 - 1;
            Assert.Equal(VipRpcException.ERROR_RPC_CURR_NOT_ENOUGH, Buy(3).Error.No);

            // Level 1 is made to run one more day on the server, and buying it again is refused.
            ServerPlayer.VipEnds[1] = DateTime.UtcNow.AddDays(1);
            Assert.Equal(VipRpcException.ERROR_RPC_OVER_MAX_DAYS, Buy(1).Error.No);

            // None of the three refusals took any gems, and only the level 1 run set by the test
            // shows in status.
            Assert.Equal(VipGem.VipGem3 - 1, ServerPlayer.Balance((uint)CurrencyType.Gem));
            Assert.Equal(new[] { 1 }, Status().status.Keys);
        }
    }
}
