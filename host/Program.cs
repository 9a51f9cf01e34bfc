using System;
using System.Diagnostics;
using System.Threading;
using Game.Scene;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Does Unity's part: loads the first level, init, builds each level the game loads, and steps the player loop by
    /// the real time that has passed, until the game quits. The app's folder holds its Resources and its saved data.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            EngineHost.DataPath = AppContext.BaseDirectory;
            EngineHost.LevelLoading += Levels.Build;
            Application.LoadLevel(SceneNameDefine.MAIN_SCENE_INIT);
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan last = TimeSpan.Zero;
            while (!EngineHost.QuitRequested)
            {
                TimeSpan now = clock.Elapsed;
                EngineHost.Step((float)(now - last).TotalSeconds);
                last = now;
                Thread.Sleep(EngineHost.FrameSleepMilliseconds);
            }
        }
    }
}
