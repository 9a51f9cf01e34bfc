/*
 * Tests AudioSetting, which writes volumes to prefs, against AudioCtrl, the live volumes the game
 * applies. One test restarts the game and reloads the saved settings; the other checks clamping
 * and the main volume.
 */
using Game.Core.Audio;
using Xunit;

namespace Tests
{
    // Job: volume settings. PanelVolume sets the volumes through AudioSetting, which keeps them in ClientPrefs;
    // SceneInit applies them again at the next start.
    public class VolumeTests : FreshEngine
    {
        [Fact]
        public void VolumesSetAreAppliedAgainAfterTheGameIsClosedAndStarted()
        {
            AudioSetting.SetVolume(AudioType.Bgm, 0.25f);
            AudioSetting.SetVolume(AudioType.Voice, 0.5f);

            GameRun.Restart();
            // After the restart AudioCtrl is forced to 1, so the asserts below can only pass if
            // LoadVolumeSetting restores the saved values from prefs.
            AudioCtrl.SetVolume(AudioType.Bgm, 1f);
            AudioCtrl.SetVolume(AudioType.Voice, 1f);
            AudioSetting.LoadVolumeSetting();

            Assert.Equal(0.25f, AudioCtrl.GetVolume(AudioType.Bgm));
            Assert.Equal(0.5f, AudioCtrl.GetVolume(AudioType.Voice));
            // Sfx was never set, so it keeps 1.
            Assert.Equal(1f, AudioCtrl.GetVolume(AudioType.Sfx));
        }

        [Fact]
        public void VolumesAreClampedAndTheMainVolumeSetsEveryKind()
        {
            // Values are clamped to [0, 1]: 1.5 becomes 1 and −0.5 becomes 0.
            AudioSetting.SetVolume(AudioType.Sfx, 1.5f);
            Assert.Equal(1f, AudioSetting.GetVolume(AudioType.Sfx));
            AudioSetting.SetVolume(AudioType.Sfx, -0.5f);
            Assert.Equal(0f, AudioSetting.GetVolume(AudioType.Sfx));

            // The main volume is written to every kind and also to AudioCtrl's own main volume.
            AudioSetting.SetMainVolume(0.4f);
            Assert.Equal(0.4f, AudioSetting.GetMainVolume());
            Assert.Equal(0.4f, AudioSetting.GetVolume(AudioType.Bgm));
            Assert.Equal(0.4f, AudioSetting.GetVolume(AudioType.Sfx));
            Assert.Equal(0.4f, AudioSetting.GetVolume(AudioType.Voice));
            Assert.Equal(0.4f, AudioCtrl.GetMainVolume());
        }
    }
}
