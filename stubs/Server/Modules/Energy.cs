// Stand-in for the game's server: the Energy module (index 25), the player's energy, its cap and the seconds toward the next point.
namespace Server
{
    public sealed partial class PlayerState
    {
        public int Energy = 100;
        public int EnergyCap = 100;
        /// <summary>Seconds already counted toward the next point (one every 180 s).</summary>
        public int EnergyBias;
    }

    public static partial class PlayerModules
    {
        // Energy: replies [cmd] [id] and signed ints. RefreshRequest 0x01 -> RefreshReply 0x02 [errno, energy, cap, bias].
        private static rpc.Rpc Energy(PlayerState p, Request req)
        {
            return req.Cmd == 0x01 ? EnergyInts(Reply(req, 0x02), (int)Success, p.Energy, p.EnergyCap, p.EnergyBias) : null;
        }

        /// <summary>Changes the energy by delta, at most to the cap, and gives the NotifyChanged 16 push [delta, cap].</summary>
        public static rpc.Rpc ChangeEnergy(PlayerState p, int delta)
        {
            p.Energy = System.Math.Min(p.Energy + delta, p.EnergyCap);
            return EnergyInts(new rpc.Rpc { index = 26 }.U32(16).U64(0), delta, p.EnergyCap);
        }

        private static rpc.Rpc EnergyInts(rpc.Rpc r, params int[] args)
        {
            rpc.Rpc.SInt32 slot = new rpc.Rpc.SInt32();
            slot.args.AddRange(args);
            r.sint32.Add(slot);
            return r;
        }
    }
}
