namespace Game.Backpack
{
    /// <summary>
    /// One changed basic attribute shown in the equipment panel's attribute list.
    /// </summary>
    public class AttrItem
    {
        public int attrID;
        public int value;
        public int diff;
    }
}
