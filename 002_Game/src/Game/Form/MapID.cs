namespace Game.Form
{
    /// <summary>
    /// Map design ids with job missions of their own; they follow the last id of MapIdDefine.
    /// </summary>
    public enum MapID
    {
        SKYTREE = 36,
        HARBOR = 37,
    }
}
