using System.Collections;
using System.Reflection;
using Game.Core.Asset;
using Game.Core.Common;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// One run of the game ending and the next one starting within the test process, as in a new process: no object
    /// left, and none of the game's static state that outlives the engine's objects.
    /// </summary>
    public static class GameRun
    {
        private const BindingFlags Statics = BindingFlags.Static | BindingFlags.NonPublic;

        /// <summary>
        /// Resets the engine and empties HandlingFileUnit's shared loaders: a load that the reset cuts off never releases
        /// its loader, and a later load of that path would get the old loader's asset.
        /// </summary>
        public static void Reset()
        {
            EngineHost.Reset();
            System.Type units = typeof(AssetsManager).Assembly.GetType("Game.Core.Asset.HandlingFileUnit");
            ((IDictionary)units.GetField("_dependencyLoaders", Statics).GetValue(null)).Clear();
            ((IDictionary)units.GetField("_dependencyLoaderCount", Statics).GetValue(null)).Clear();
        }

        /// <summary>The engine quits (and writes PlayerPrefs), and the game's shutdown flag is down again.</summary>
        public static void Restart()
        {
            EngineHost.SendApplicationQuit();
            Reset();
            typeof(GameRuntime).GetField("_shuttingDown", Statics).SetValue(null, false);
        }
    }
}
