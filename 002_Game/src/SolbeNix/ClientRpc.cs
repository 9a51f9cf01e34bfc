/*
 * Routes incoming rpc.Rpc messages to per-module command handlers. dispatch looks up a handler by
 * the message's index, asks it to build an Action from the message and runs that Action at once on
 * the calling thread. The base lookup only logs an error and returns null. Messages therefore run
 * only through the sealed subclass's index table.
 */
using System;

namespace SolbeNix
{
    public abstract class ClientRpcRTBase
    {
        public bool debug;
        public abstract Action build(rpc.Rpc r);
    }

    public class ClientRpcBase
    {
        /// <summary>
        /// If lookup returns null for an unknown index, the message is dropped here without further
        /// notice, and any warning comes from lookup itself.
        /// </summary>
        public void dispatch(rpc.Rpc r)
        {
            ClientRpcRTBase rt = lookup(r.index);
            if (rt == null)
                return;
            Action act = rt.build(r);
            act();
        }

        /// <summary>
        /// ClientRpc overrides this with its index table, so reaching this base version means no
        /// table is in place.
        /// </summary>
        protected virtual ClientRpcRTBase lookup(uint index) 
        {
            TitanUtil.Log.Error("generated lookup code not found");
            return null;
        }
    }

    public sealed class ClientRpc : ClientRpcBase
    {
        protected override ClientRpcRTBase lookup(uint index) 
        {
            // Each call returns a new handler instance, so no handler state carries over between
            // messages. Most indices are even, but 63 and 65 are odd. Any index not listed, such
            // as 0 or 1, logs a warning and returns null.
            switch (index)
            {
                case 58: return new PlayerAchievementClientCmd();
                case 2: return new PlayerAttributeClientCmd();
                case 4: return new PlayerAvgClientCmd();
                case 6: return new PlayerBackpackClientCmd();
                case 8: return new PlayerBattleClientCmd();
                case 10: return new PlayerChannelClientCmd();
                case 16: return new PlayerCharCardsClientCmd();
                case 12: return new PlayerChatClientCmd();
                case 14: return new PlayerClothesClientCmd();
                case 18: return new PlayerCommonInfoClientCmd();
                case 20: return new PlayerCompetitionClientCmd();
                case 22: return new PlayerCurrencyClientCmd();
                case 24: return new PlayerEducationClientCmd();
                case 26: return new PlayerEnergyClientCmd();
                case 56: return new PlayerEventClientCmd();
                case 28: return new PlayerFinaleClientCmd();
                case 30: return new PlayerFriendClientCmd();
                case 32: return new PlayerGmClientCmd();
                case 34: return new PlayerInteractionClientCmd();
                case 36: return new PlayerLoginBonusClientCmd();
                case 38: return new PlayerMailClientCmd();
                case 40: return new PlayerMapClientCmd();
                case 42: return new PlayerMissionClientCmd();
                case 44: return new PlayerNamingClientCmd();
                case 46: return new PlayerOwnershipClientCmd();
                case 48: return new PlayerProgressClientCmd();
                case 52: return new PlayerScheduleClientCmd();
                case 50: return new PlayerSessionClientCmd();
                case 54: return new PlayerShareInfoClientCmd();
                case 60: return new PlayerShopClientCmd();
                case 63: return new PlayerTokenSystemClientCmd();
                case 65: return new PlayerVipClientCmd();
                default: TitanUtil.Log.Warn("unknown client rpc ({0})", index); return null;
            }
        }
    }
}
