namespace Game.Gui.Panel
{
    /// <summary>
    /// Reward type of a mission row; Item and Attribute match MissionRewardType.
    /// </summary>
    public enum MissionRewardButtonType
    {
        Item = 0x01,
        Attribute = 0x02,
        Decoration = 0x03,
        Background = 0x04,
    }
}
