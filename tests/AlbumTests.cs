/*
 * Tests PlayerOwnership's CG listing. The first GetOrPollCgsReq fetches every unlocked CG, later
 * calls fetch only new unlocks, and GetCGs groups them by the character in the album table.
 * AlbumTable installs three rows, two for character 2 and one for character 5, and each test
 * installs it before the first request.
 */
using Game.Core.Common;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using Game.Play.Ownership;
using Xunit;

namespace Tests
{
    // Job: the CG album: SubSceneAlbum (and SceneFinale) ask PlayerOwnership.GetOrPollCgsReq each time they open:
    // the first time for every CG unlocked (Ownership GetCgs), then for those unlocked since (PollCgs).
    public class AlbumTests : LoggedInGame
    {
        void AlbumTable()
        {
            DesignTables.Install("album", typeof(AlbumDesignTable), new[]
            {
                new AlbumDesignData { id = 11, charId = 2, cgId = 11 },
                new AlbumDesignData { id = 12, charId = 2, cgId = 12 },
                new AlbumDesignData { id = 21, charId = 5, cgId = 21 },
            });
        }

        [Fact]
        public void AlbumGetsTheCgsThenPollsForNewOnesEachTimeItOpens()
        {
            AlbumTable();
            ServerPlayer.UnlockCg(11);
            ServerPlayer.UnlockCg(21);
            PlayerOwnership ownership = Player.Instance.PlayerOwnership;
            bool got = false;
            ownership.Event.AddListener(OwnershipEventType.GET_CGS, e => got = true);

            // The GET_CGS event and the IsGetCgs flag mark the first full fetch; 11 goes to
            // character 2 and 21 to character 5.
            Assert.Null(Done(ownership.GetOrPollCgsReq(), "all CGs").Error);
            Assert.True(got);
            Assert.True(ownership.IsGetCgs);
            Assert.Equal(new[] { 11 }, ownership.GetCGs(2));
            Assert.Equal(new[] { 21 }, ownership.GetCGs(5));

            ServerPlayer.UnlockCg(12);
            // 12, unlocked after the first fetch, is merged in by the next request.
            Assert.Null(Done(ownership.GetOrPollCgsReq(), "new CGs").Error);
            Assert.Equal(new[] { 11, 12 }, ownership.GetCGs(2));
            // With nothing new, a request is still returned and completes without error, leaving
            // the list as it was.
            OwnershipRpcRequest again = ownership.GetOrPollCgsReq();
            Assert.NotNull(again);
            Assert.Null(Done(again, "no new CGs").Error);
            Assert.Equal(new[] { 11, 12 }, ownership.GetCGs(2));
            Assert.True(ownership.CheckCgValidity(12));
        }

        [Fact]
        public void WithSomeThingsDisabledTheBlacklistedCgsAreHidden()
        {
            AlbumTable();
            DesignTables.Install("blacklist", typeof(BlacklistDesignTable), new[] { new BlacklistDesignData { id = 1, bgId = 12 } });
            ServerPlayer.UnlockCg(11);
            ServerPlayer.UnlockCg(12);
            PlayerOwnership ownership = Player.Instance.PlayerOwnership;
            Done(ownership.GetOrPollCgsReq(), "all CGs");
            // Blacklisted id 12 is dropped from GetCGs only while DisableSomeThing is set. The
            // finally block resets the static flag so that other tests see it off.
            GameRuntime.DisableSomeThing = true;
            try
            {
                Assert.Equal(new[] { 11 }, ownership.GetCGs(2));
            }
            finally
            {
                GameRuntime.DisableSomeThing = false;
            }
        }
    }
}
