/*
 * Refine outcomes; None is zero, so an unassigned RefineResult reads None.
 */
namespace Game.Backpack.Refine
{
    /// <summary>
    /// 精炼的结果
    /// </summary>
    public enum RefineResult
    {
        None = 0,
        Success = 1,
        GreatSuccess = 2,
    }
}
