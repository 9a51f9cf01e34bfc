/*
 * Holds three Future pairs for a character card. Each pair is built from two integers, with (0, 0)
 * used when no data is available.
 */
using Game.Play.Finale;
using System;
using System.Collections.Generic;

namespace Game.Play.CharacterCards
{
    /// <summary> 角色卡片未来 </summary>
    public class CharCardFuture {

        #region Fields
        private Future _gratitude;
        private Future _knight;
        private Future _relationship;
        #endregion

        #region Constructor method

        public CharCardFuture() {
            // The parameterless constructor gives every Future the pair (0, 0).
            _gratitude = new Future(0, 0);
            _knight = new Future(0, 0);
            _relationship = new Future(0, 0);
        }

        public CharCardFuture(List<Int32> gratitude, List<Int32> knight, List<Int32> relationship) {
            // Only the first two elements are used: [3, 7, 9] gives Future(3, 7), while a list of
            // fewer than two elements gives Future(0, 0). The lists must not be null, because
            // Count is read directly.
            _gratitude = gratitude.Count >= 2 ? new Future(gratitude[0], gratitude[1]) : new Future(0, 0);
            _knight = knight.Count >= 2 ? new Future(knight[0], knight[1]) : new Future(0, 0);
            _relationship = relationship.Count >= 2 ? new Future(relationship[0], relationship[1]) : new Future(0, 0);
        }
        #endregion

        #region Properties

        /// <summary> Function for Gratitude Property </summary>
        public Future CharGratitude {
            get { return _gratitude; }
        }

        /// <summary> Function for Knight Property </summary>
        public Future KnightFuture {
            get { return _knight; }
        }

        /// <summary> Function for Relationship Property </summary>
        public Future RelationshipFuture {
            get { return _relationship; }
        }
        #endregion

    }
}
