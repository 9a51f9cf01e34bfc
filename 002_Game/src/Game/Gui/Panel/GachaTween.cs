namespace Game.Gui.Panel
{
    /// <summary>
    /// Tween groups of the gacha panel's UIPlayTweens: Once brings the pick buttons back, GI shows
    /// a drawn item's card.
    /// </summary>
    public static class GachaTween
    {
        public const int Once = 1;
        public const int GI = 2;
    }
}
