/*
 * Tests drive PlayerTokenSystem against the game server's TokenSystem module. The constructor puts
 * two rewards and a token balance on the server player and starts recording the token events. Each
 * test then opens an exchange or leaves it closed, fetches the exchange data and checks the
 * client's state, the order of the recorded events and the server's list of taken rewards.
 * Requests go through the two helpers, which wait for the reply; server pushes arrive after any
 * reply, so the tests wait for them with Until.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Backpack;
using Game.Form.Row;
using Game.Play;
using Game.Play.TokenSystem;
using Xunit;

namespace Tests
{
    // Job: the mall's token exchange and its rewards: PlayerTokenSystem's requests to the stand-in's
    // TokenSystem module, the exchange data, a reward for reaching a token count, and the module's pushes.
    public class TokenSystemTests : LoggedInGame
    {
        const int Exchange = 1;
        const int Token = 5;

        readonly PlayerTokenSystem _tokens;
        readonly List<KeyValuePair<int, TokenSystemEvent>> _events;

        public TokenSystemTests()
        {
            _tokens = Player.Instance.PlayerTokenSystem;
            // Enumerable.Range(start, count) takes end − start + 1 as its count, so every event
            // type id from GET_EXCHANGE_DATA through ADD_TOKEN_COUNT inclusive is recorded. That
            // range covers BUY_FINISH and REMOVE_EXCHANGE_DATA as well, which the tests below
            // assert in firing order.
            _events = Record(_tokens.Event, Enumerable.Range(TokenSystemEventType.GET_EXCHANGE_DATA,
                TokenSystemEventType.ADD_TOKEN_COUNT - TokenSystemEventType.GET_EXCHANGE_DATA + 1).ToArray());
            // Reward 11 needs 10 tokens and reward 12 needs 20, and the player holds 12. So 11 is
            // reachable and 12 falls 8 short, which is the split the claim tests rely on.
            ServerPlayer.TokenRewards[11] = new global::Server.TokenReward { TokenId = Token, NeedCount = 10, ItemId = 3001 };
            ServerPlayer.TokenRewards[12] = new global::Server.TokenReward { TokenId = Token, NeedCount = 20, ItemId = 3002 };
            ServerPlayer.Tokens[Token] = 12;
        }

        GetTokenExchangeDataRpcRequest GetData()
        {
            return Done(_tokens.SendTokenExchangeDataData(), "the exchange data");
        }

        GetTokenRewardRpcRequest Claim(int rewardId)
        {
            return Done(_tokens.GetRewardRpcRequest(rewardId), "the reward reply");
        }

        [Fact]
        public void AnOpenExchangeShowsTheTokenCountAndAReachedRewardIsGiven()
        {
            // Set against the 1 in the expiry test, this remaining time keeps the exchange open
            // for the whole test.
            ServerPlayer.TokenExchanges[Exchange] = 3600;
            // Item 3001 gets a design row so that the backpack can count the reward item when it
            // arrives.
            DesignTables.Items(new ItemDesignData { id = 3001, type = (int)ItemType.Potion });
            // The backpack is loaded before the claim so that the reward's item push has a loaded
            // backpack to add to.
            Done(Player.Instance.PlayerBackpack.SendBackpackReq()); // as the login loads it
            Assert.Null(GetData().Error);
            Assert.True(_tokens.IsEnable);
            Assert.Equal(new List<int> { Exchange }, _tokens.GetEnableExchangeIDs());
            // The count of 12 comes from the exchange data reply, not from a separate request.
            Assert.Equal(12, _tokens.GetTokenCount(Token));
            Assert.Equal(TokenSystemEventType.GET_EXCHANGE_DATA, _events[0].Key);
            Assert.Null(_events[0].Value.Exception);

            Assert.Null(Claim(11).Error);
            Assert.True(_tokens.IsReceivedTokenAchievementData(11));
            Assert.Equal(TokenSystemEventType.BUY_FINISH, _events[1].Key);
            Assert.Equal(11, _events[1].Value.Value);
            Assert.Contains(11u, ServerPlayer.TokenRewardsTaken);
            // The reward item reaches the backpack by a push after the claim reply, so the test
            // polls for it instead of asserting at once.
            Until(() => Player.Instance.PlayerBackpack.GetItemCount(3001) == 1, "the reward in the backpack");
        }

        [Fact]
        public void ARewardTakenShortOrUnknownIsRefusedWithItsErrno()
        {
            // Reward 11 is marked taken up front. The three claims then hit, in turn, the
            // already-given check, the count check (12 held against 20 needed) and the missing
            // server row for id 99.
            ServerPlayer.TokenRewardsTaken.Add(11);
            Assert.Equal(TokenSystemException.ERROR_RPC_GAVE_REWARD, Claim(11).Error.No);
            Assert.Equal(TokenSystemException.ERROR_RPC_TOKEN_COUNT_NOT_NOT_ENOUGH, Claim(12).Error.No);
            Assert.Equal(TokenSystemException.ERROR_RPC_DONT_HAVE_DESIGN_DATA, Claim(99).Error.No);

            Assert.False(_tokens.IsReceivedTokenAchievementData(12));
            // No data request runs in this test, so event 0 is the claim of 11 and event 1 the
            // claim of 12. A refused claim still raises an event, carrying the reward id and the
            // errno.
            Assert.Equal(12, _events[1].Value.Value);
            Assert.Equal(TokenSystemException.ERROR_RPC_TOKEN_COUNT_NOT_NOT_ENOUGH, _events[1].Value.Exception.No);
            // The refusals leave the server's taken list exactly as the setup put it.
            Assert.Equal(new List<uint> { 11 }, ServerPlayer.TokenRewardsTaken);
        }

        [Fact]
        public void AnExchangeWhoseTimeRunsOutIsAskedForAgain()
        {
            int asked = 0;
            // The handler counts only the requests whose first uint32 argument is the get-exchange
            // call. That includes the first GetData, so a single automatic re-ask makes 2.
            Server.RequestReceived += r => { if (r.index == 62 && r.uint32[0].args[0] == (uint)TokenSystemRpc.GetTokenExchangeReq) asked++; };
            // A remaining time of 1 runs out right after the first reply. The client then asks
            // again unprompted, and that second reply brings the new count of 30.
            ServerPlayer.TokenExchanges[Exchange] = 1;
            GetData();

            ServerPlayer.Tokens[Token] = 30;
            Until(() => _tokens.GetTokenCount(Token) == 30, "the data to be asked for again");
            Assert.Equal(2, asked);
        }

        [Fact]
        public void NoOpenExchangeIsAnEmptyReplyNotAnError()
        {
            Assert.Null(GetData().Error);
            Assert.False(_tokens.IsEnable);
            // With no open exchange the count stays 0 although the server holds 12, because the
            // count only arrives with open exchange data.
            Assert.Equal(0, _tokens.GetTokenCount(Token));
        }

        [Fact]
        public void PushesAddTokensAndCloseAnExchange()
        {
            ServerPlayer.TokenExchanges[Exchange] = 3600;
            GetData();

            Server.Push(global::Server.PlayerModules.AddTokens(ServerPlayer, Token, 9));
            // 12 held + 9 pushed = 21.
            Until(() => _tokens.GetTokenCount(Token) == 21, "the token push");

            Server.Push(global::Server.PlayerModules.CloseTokenExchange(ServerPlayer, Exchange));
            Until(() => !_tokens.IsEnable, "the exchange to close");
            // Exactly these three events fire, in this order; a push raises no BUY_FINISH.
            Assert.Equal(new[] { TokenSystemEventType.GET_EXCHANGE_DATA, TokenSystemEventType.ADD_TOKEN_COUNT, TokenSystemEventType.REMOVE_EXCHANGE_DATA },
                _events.ConvertAll(e => e.Key));
        }
    }
}
