/*
 * A card event that can carry a CharCardsException. The parameterless constructor leaves Exception
 * null, which marks an event without an error.
 */
using System;

using Game.Core.Event;

namespace Game.Play.CharacterCards {

    public class CharCardsEvent : EventBase {

        #region Contruct method
        public CharCardsEvent() {
            Exception = null;
        }

        public CharCardsEvent(CharCardsException exception) {
            Exception = exception;
        }
        #endregion

        #region Characterr Cards Event attributes

        /// <summary>Get characcter cards event exception flag</summary>
        public CharCardsException Exception {
            get;
            private set;
        }
        #endregion

    } // class CharCardsEvent
} // namespace Game.Play.CharacterCards
