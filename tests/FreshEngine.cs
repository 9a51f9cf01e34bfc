using System;
using System.IO;
using Game.Core.Async;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A fresh engine and game state for each test (see GameRun.Reset), with a data folder of its own for PlayerPrefs
    /// and Resources; at the end the engine is reset again and the default folder comes back.
    /// </summary>
    public abstract class FreshEngine : IDisposable
    {
        protected FreshEngine()
        {
            GameRun.Reset();
            EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "titan-tests", Guid.NewGuid().ToString("N"));
        }

        public virtual void Dispose()
        {
            GameRun.Reset();
            EngineHost.DataPath = null;
        }

        /// <summary>Steps frames until done() holds; fails after the given simulated seconds.</summary>
        protected static void Until(Func<bool> done, string what, float seconds = 10f)
        {
            Assert.True(EngineHost.RunUntil(done, seconds), "timed out waiting for " + what);
        }

        /// <summary>Steps frames until the request is done and gives it back.</summary>
        protected static T Done<T>(T op, string what = null) where T : AsyncOpBase
        {
            Until(() => op.IsDone, what ?? op.GetType().Name);
            return op;
        }
    }
}
