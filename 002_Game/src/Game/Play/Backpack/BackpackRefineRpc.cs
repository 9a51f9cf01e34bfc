/*
 * Extends the backpack RPC so a refine request can expose its result and the item before and after
 * refining.
 */
using Game.Backpack;
using Game.Backpack.Refine;
using Game.Backpack.Stash;

namespace Game.Play.Backpack
{
    public class BackpackRefineRpc : BackpackReqRpc
    {
        public RefineResult result { get; internal set; }
        public VrItem oldItem { get; internal set; }
        public VrItem newItem { get; internal set; }
        public BackpackRefineRpc(ulong id, float timeout) : base(id, timeout) { }
    }
}
