using System.Collections.Generic;
using Game.Core.Res;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A rule the cached builds (a character kept as a prototype) rest on: ResPool keeps one prototype per type and
    // uid, and the asset prototypes that they share by URI until the last build that uses one is uncached.
    public class ResPoolTests : FreshEngine
    {
        [Fact]
        public void ABuildCachedAgainOverTheSameAssetIsReleasedByOneUncache()
        {
            var pool = new ResPool();
            var assets = new Dictionary<string, Object> { { "art/char/knight", new GameObject("knight_mesh") } };
            pool.Cache(1, "knight", new GameObject("knight"), assets);
            pool.Cache(1, "knight", new GameObject("knight"), assets);
            pool.Cache(1, "squire", new GameObject("squire"), assets);

            pool.Uncache(1, "knight");
            Assert.NotNull(pool.TryGetAssetPrototype("art/char/knight"));
            pool.Uncache(1, "squire");
            Assert.Null(pool.TryGetAssetPrototype("art/char/knight"));
        }
    }
}
