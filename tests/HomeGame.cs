using System.Collections;
using Game.Core.Async;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// A logged-in game for the home jobs: a request a test waits on, and the design tables it needs, written where
    /// the game loads a table from when no asset bundle maps it.
    /// </summary>
    public abstract class HomeGame : LoggedInGame
    {
        protected HomeGame()
        {
            DesignTables.UseFreshDataPath();
        }

        public override void Dispose()
        {
            base.Dispose();
            DesignTables.Forget();
        }

        /// <summary>Steps frames until the request is done and returns it.</summary>
        protected static T Done<T>(T op, string what) where T : AsyncOpBase
        {
            Until(() => op.IsDone, what);
            return op;
        }

        protected static void Table(string fileName, System.Type tableType, IEnumerable rows)
        {
            DesignTables.Write(fileName, tableType, rows);
            DesignTables.Load(fileName);
        }
    }
}
