using System;

namespace Game.Play.CharacterCards {

    /// <summary>Provide Characcter Cards Protocol file Header type</summary>
    public class CharCardsRpcPattern {

        #region Character cards keys

        ///<summary> Get "cards" keys </summary>
        public const String Cards = "cards";

        #endregion

        #region Character cards slots

        ///<summary> Get "slots" keys </summary>
        public const String Slots = "slots";

        #endregion

    } // class CharCardsRpcPattern

    /// <summary>
    /// Positions of the card fields inside one RPC card array.
    /// </summary>
    public class CharCardsRpcCardPattern {
        public const int Uid = 0;
        public const int Addition = 1;
        public const int Attribute = 2;
        public const int CgFace = 3;
        public const int Clothes = 4;
        public const int CharID = 5;
        public const int Equipments = 6;
        public const int Finale = 7;
    } // class CharCardsRpcCardPattern

} // namespace Game.Play.CharacterCards
