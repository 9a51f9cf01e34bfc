using System.Reflection;
using Game.Core.Common;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// One run of the game ending and the next one starting within the test process: the engine quits (and
    /// writes PlayerPrefs), every object goes, and the game's shutdown flag is down again as in a new process.
    /// </summary>
    public static class GameRun
    {
        public static void Restart()
        {
            EngineHost.SendApplicationQuit();
            EngineHost.Reset();
            typeof(GameRuntime).GetField("_shuttingDown", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        }
    }
}
