using Game.Play;
using Game.Play.Energy;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The player's energy: PlayerEnergy takes it from the server, refills a point every 180 s up to the cap, and
    // applies the server's change pushes within the cap.
    public class EnergyTests : LoggedInGame
    {
        [Fact]
        public void EnergyRefillsOverTimeAndAChangeIsHeldAtTheCap()
        {
            ServerPlayer.Energy = 40;
            ServerPlayer.EnergyCap = 50;
            ServerPlayer.EnergyBias = 170;
            PlayerEnergy energy = Player.Instance.PlayerEnergy;
            var changed = Record(energy.Event, EnergyEventType.ENERGY_CHANGED);

            Assert.Null(Done(energy.SendRefreshRpcRequest()).Error);
            Assert.Equal(40, energy.GetEnergy());
            Assert.Equal(50, energy.GetEnergyCap());
            Assert.Equal(10, energy.GetCountdown());
            EngineHost.RunUntil(() => false, 11f, 0.5f);
            Assert.Equal(41, energy.GetEnergy());

            Server.Push(global::Server.PlayerModules.ChangeEnergy(ServerPlayer, 20));
            Until(() => changed.Count == 1, "the energy change");
            Assert.Equal(20, ((EnergyChangedEventArgs)changed[0].Value.EventArgs).Delta);
            Assert.Equal(50, energy.GetEnergy());
            Assert.Equal(0, energy.GetCountdown());
        }
    }
}
