/*
 * Enumerations for story scenes: where a character stands, how the story is presented, what
 * follows its end, and which screen effect plays. Each enum has a zero member meaning none, which
 * is also the default of an unassigned field.
 */
namespace Game.Avg
{
    /// <summary>
    /// 角色的站位
    /// </summary>
    public enum AvgCharPos
    {
        none = 0,
        left = 1,
        center = 2,
        right = 3,
    }

    /// <summary>
    /// 劇情的表現方式
    /// </summary>
    public enum AvgType
    {
        None = 0,
        Fake2D = 1,
        Paper = 2,
    }

    /// <summary>
    /// 劇情結束後的處理
    /// </summary>
    public enum EndingType
    {
        None = 0,
        Options = 1,
        TriggerEvent = 2,
        PresentOptions = 3,
        Shop = 4,
    }

    /// <summary>
    /// 劇情特效
    /// </summary>
    public enum FxType
    {
        None = 0,
        CameraShake = 1,
        BlackBg = 2,
        FadeBlack = 3,
        ZoomIn = 4,
    }
}
