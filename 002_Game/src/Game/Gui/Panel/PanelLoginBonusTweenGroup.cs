/*
 * Names the tween group ids used by the login bonus panel's animations.
 */
namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelLoginBonus動態效果群組
    /// </summary>
    public enum PanelLoginBonusTweenGroup {

        /// <summary>
        /// Leaving is the only member and is fixed at 2, so the enum's default value 0 names no
        /// group.
        /// </summary>
        Leaving = 2,
    }
}
