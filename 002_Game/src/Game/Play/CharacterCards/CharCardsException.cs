/*
 * Error type for character card operations that maps a numeric code to a fixed English message;
 * only the timeout code reads an argument. The code constants are private, so callers outside the
 * class pass the raw numbers.
 */
using System;

using Game.Core.Common;

namespace Game.Play.CharacterCards {

    /// <summary>Character Cards Exception class</summary>
    public class CharCardsException : ExceptionBase {

        /// <summary>
        /// 16 is the same value ChannelRpcException uses for its timeout, but here the message
        /// includes the operation ID.
        /// </summary>
        private const int ERRNO_TIMEOUT_WITH_ID = 16;
        private const int ERRNO_COOLDOWN_NOT_OVER = 288;
        private const int ERRNO_FULL_CHAR_CARD_SLOT = 289;
        private const int ERRNO_DESIGN_CARD_LIB_FAILED = 290;
        private const int ERRNO_GOLD_NOT_ENOUGH = 291;
        private const int ERRNO_CARD_NOT_FOUND = 292;
        private const int ERRNO_GEM_NOT_ENOUGH = 293;
        private const int ERRNO_MAX_SLOTS_COUNT = 294;
        private const int ERRNO_PUSH_CARD_FAILED = 297;

        #region Contruct method

        /// <summary>Initializes a new instance of the CharCardsException class</summary>
        public CharCardsException(int no, params Object[] args)
            : base(no, args) {
        }
        #endregion

        #region Exception Text method

        protected override String ToMessage(int no, params Object[] args) {
            switch(no) {
                case ERRNO_COOLDOWN_NOT_OVER:
                    return "RPC cooldown is not over";
                case ERRNO_TIMEOUT_WITH_ID:
                    // args[0] must be a boxed ulong, because unboxing to any other type throws;
                    // for example 42UL gives "ID(42) timeout.".
                    return string.Format("ID({0}) timeout.", (ulong)args[0]);
                case ERRNO_FULL_CHAR_CARD_SLOT:
                    return "Player card slot is full.";
                case ERRNO_DESIGN_CARD_LIB_FAILED:
                    return "Alubm design error.";
                case ERRNO_GOLD_NOT_ENOUGH:
                    return "Gold not enough.";
                case ERRNO_CARD_NOT_FOUND:
                    return "The card not found.";
                case ERRNO_GEM_NOT_ENOUGH:
                    return "Gem not enough.";
                case ERRNO_MAX_SLOTS_COUNT:
                    return "Slots count is max.";
                case ERRNO_PUSH_CARD_FAILED:
                    return "Withdraw failure.";
                default:
                    // Codes not listed here, such as 295 or 296, produce an empty message.
                    return String.Empty;
            }
        }
        #endregion

    } // class CharCardsException
}  // namespace  Game.Play.CharacterCards
