namespace Game.Play.CharacterCards {
    /// <summary>
    /// Card slot limits and expansion cost.
    /// </summary>
    public class CharCardsCommonDefine {

        #region Opening slot cost of golds
        /// <summary>Expand slot of gold - the gold needed to expand every character cards slot </summary>
        public const int ExpandSlotPrice = 50;
        #endregion

        #region Character cards slots

        /// <summary> default character cards slots count </summary>
        public const int DefaultCardSlots = 5;

        /// <summary> max character cards slots count </summary>
        public const int MaxCardSlots = 50;
        #endregion

    } // class CharCardsCommonDefine
} // namespace Game.Play.CharacterCards
