/*
 * Runs the character-choice requests against the ServerPlayer record, which each test seeds first
 * with the first-time flag, the gem balance in Balances[1], character prices and the unlock queue.
 * PlayerCommonInfo and PlayerOwnership requests go out through Done while listeners record their
 * events. Each test then compares the client's state with the server's record. Refused requests
 * are checked to leave both sides, the owned list and the balance as they were.
 */
using System.Collections.Generic;
using Game.Play;
using Game.Play.CommonInfo;
using Game.Play.Currency;
using Game.Play.Ownership;
using Xunit;

namespace Tests
{
    // Job: first-time story and character choice, as SceneLogin.FirstHandshake runs them: a first-time player is
    // given the story's character (CommonInfo SetNewCharacter 2); a player with no character picks one in the prologue
    // sub-scene, which reads the characters owned (Ownership GetOwnership, PollOwnership), buys a locked one
    // (BuyCharacter) and sets it (SetNewCharacter). The tutorial's panel_tutorial is a prefab the engine can't have.
    public class FirstPlayTests : LoggedInGame
    {
        [Fact]
        public void PlayerWithNoCharacterBuysOneInThePrologueAndSetsIt()
        {
            // Not first-time, so no character is given, and HasCharacter stays false until one is
            // set.
            ServerPlayer.FirstTime = false;
            // Balances[1] is the gem balance: 500 gems against a price of 300 for character 5
            // leaves the 200 awaited after the buy.
            ServerPlayer.Balances[1] = 500;
            ServerPlayer.CharacterPrices[5] = 300;
            PlayerCommonInfo info = Player.Instance.PlayerCommonInfo;
            PlayerOwnership ownership = Player.Instance.PlayerOwnership;
            PlayerCurrency currency = Player.Instance.PlayerCurrency;
            Done(info.SendCommonInfoReq(), "common info");
            Done(currency.SendBalanceRpcRequest(CurrencyType.Gem), "balance");
            Assert.False(info.HasCharacter());

            // The owned list comes from GetOwnership and the unlock queue from the poll. Character
            // 5 is in neither, so CheckCharacterValidity refuses it before the buy.
            Assert.Null(Done(ownership.SendGetOwnershipData(), "characters owned").Error);
            Assert.Null(Done(ownership.PollOwnershipRequest(), "unlock status").Error);
            Assert.Equal(new[] { 2 }, ownership.GetCharacters());
            Assert.Empty(ownership.GetCharactersQueue());
            Assert.False(ownership.CheckCharacterValidity(5));

            bool bought = false;
            ownership.Event.AddListener(OwnershipEventType.BUY_CHARACTER, e => bought = true);
            // The buy event and the new validity hold when Done returns, but the gem balance is
            // only awaited with Until.
            Assert.Null(Done(ownership.BuyCharacter(5), "buy").Error);
            Assert.True(bought);
            Assert.True(ownership.CheckCharacterValidity(5));
            Until(() => currency.Balance(CurrencyType.Gem) == 200, "the price taken");

            bool set = false;
            info.Event.AddListener(CommonInfoEvent.SET_CHAR_ID_COMPLETE, e => set = true);
            // Setting character 5 succeeds now that it is owned, and both the client's CharId and
            // the server's record follow.
            Assert.Null(Done(info.SendSetNewCharacterReq(5), "set character").Error);
            Assert.True(set);
            Assert.Equal(5, info.CharId);
            Assert.True(info.HasCharacter());
            Assert.Equal(5u, ServerPlayer.CharId);
        }

        [Fact]
        public void FirstTimeStoryGivesCharacterTwoAndStaysFirstTimeForThePv()
        {
            PlayerCommonInfo info = Player.Instance.PlayerCommonInfo;
            Done(info.SendCommonInfoReq(), "common info");
            Assert.True(info.FirsTime);
            Assert.False(info.TutorialFinish);

            // The server clears its first-time flag on this request, while the client's FirsTime
            // stays true.
            Assert.Null(Done(info.SendSetNewCharacterReq(2), "set character").Error);

            Assert.Equal(2, info.CharId);
            // The clothes id is the server module's DefaultClothesId, cast to the int the client
            // holds.
            Assert.Equal((int)global::Server.PlayerModules.DefaultClothesId, info.ClothesId);
            Assert.True(info.FirsTime);
            Assert.False(ServerPlayer.FirstTime);
        }

        /// <summary>
        /// Two refusals: character 2 is already owned (at 0 gems), and character 5 costs 300
        /// against 299 gems, one short. Either way the same number reaches the request and the
        /// BUY_CHARACTER_ERROR event.
        /// </summary>
        [Theory]
        [InlineData(2, 0L, OwnershipExcptionNo.ALREADY_HAVE_CHARACTER)]
        [InlineData(5, 299L, OwnershipExcptionNo.GEM_NOT_ENOUGH)]
        public void BuyingAnOwnedOrUnaffordableCharacterFails(int charId, long gems, int expectedNo)
        {
            ServerPlayer.Balances[1] = gems;
            ServerPlayer.CharacterPrices[5] = 300;
            PlayerOwnership ownership = Player.Instance.PlayerOwnership;
            Done(ownership.SendGetOwnershipData(), "characters owned");
            OwnershipEvent failed = null;
            ownership.Event.AddListener(OwnershipEventType.BUY_CHARACTER_ERROR, e => failed = e);

            BuyCharacterRpcRequest buy = Done(ownership.BuyCharacter(charId), "buy");

            // The request's Error is cast to OwnershipException to read its number.
            Assert.Equal(expectedNo, ((OwnershipException)buy.Error).No);
            Assert.Equal(expectedNo, failed.Exception.No);
            Assert.Equal(new[] { 2 }, ownership.GetCharacters());
            Assert.Equal(new List<uint> { 2 }, ServerPlayer.Characters);
            Assert.Equal(gems, ServerPlayer.Balances[1]);
        }

        [Fact]
        public void SettingACharacterNotOwnedIsRefused()
        {
            ServerPlayer.FirstTime = false;
            PlayerCommonInfo info = Player.Instance.PlayerCommonInfo;
            bool set = false;
            info.Event.AddListener(CommonInfoEvent.SET_CHAR_ID_COMPLETE, e => set = true);

            // Character 7 isn't owned, so the server refuses and the client gets RPC_UNKNOWN_ERROR
            // with a message ending in "(0x0001)". No completion event fires, and CharId stays 0
            // on both sides.
            CommonInfoRpcReq req = Done(info.SendSetNewCharacterReq(7), "set character");

            Assert.Equal(CommonInfoExceptionNo.RPC_UNKNOWN_ERROR, req.CommonInfoException.No);
            Assert.EndsWith("(0x0001)", req.CommonInfoException.Message);
            Assert.False(set);
            Assert.Equal(0, info.CharId);
            Assert.Equal(0u, ServerPlayer.CharId);
        }

        [Fact]
        public void PrologueGetsTheCharactersUnlockedAgainstTheRules()
        {
            // Characters 7 and 9 sit in the server's unlock queue without being owned; the poll
            // hands them to the client in the same order.
            ServerPlayer.CharactersQueue.AddRange(new uint[] { 7, 9 });

            Assert.Null(Done(Player.Instance.PlayerOwnership.PollOwnershipRequest(), "unlock status").Error);

            Assert.Equal(new[] { 7, 9 }, Player.Instance.PlayerOwnership.GetCharactersQueue());
        }
    }
}
