namespace Game.Backpack
{
    /// <summary>
    /// A backpack list slot that can be dragged (by the UIMoveItem beside it).
    /// </summary>
    public class BPMoveItem : BPItem
    {
    }
}
