namespace Game.Gui.Panel
{
    /// <summary>
    /// Tween groups of the panels' UIPlayTween, as in PanelCharacterCards: 1 opens, 2 closes.
    /// </summary>
    public enum PanelPlayTweenGroup
    {
        OpenTween = 1,
        CloseTween = 2,
    }
}
