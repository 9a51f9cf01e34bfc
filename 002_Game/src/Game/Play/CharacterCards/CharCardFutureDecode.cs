/*
 * A plain settable shape for JSON decoding, with one integer list per future. Its three lists
 * match the arguments of CharCardFuture's list constructor.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Game.Play.CharacterCards {

    public class CharCardFutureDecode {

        #region Constructor method
        public CharCardFutureDecode() {
        }
        #endregion

        #region Properties

        public List<Int32> gratitude {
            get; set;
        }

        public List<Int32> knight {
            get; set;
        }

        public List<Int32> relationship {
            get; set;
        }
        #endregion

    } // class CharCardFutureDecode

}
