/*
 * Moves volume values between the stored ClientPrefs and the live AudioCtrl volumes. Reads come
 * straight from ClientPrefs, clamped to 0..1, while writes update AudioCtrl and then save the same
 * clamped value.
 */
using System;
using Game.Core.Common;
using UnityEngine;

namespace Game.Core.Audio
{
    /// <summary>
    /// Loads, applies and saves volume settings
    /// </summary>
    public class AudioSetting
    {
        public static void LoadVolumeSetting()
        {
            // Each value is clamped here and again inside AudioCtrl, so stored values outside 0..1
            // are applied as their nearest bound.
            AudioCtrl.SetVolume(AudioType.Bgm, Mathf.Clamp(ClientPrefs.VolumeBgm, 0.0F, 1.0F));
            AudioCtrl.SetVolume(AudioType.Sfx, Mathf.Clamp(ClientPrefs.VolumeSfx, 0.0F, 1.0F));
            AudioCtrl.SetVolume(AudioType.Voice, Mathf.Clamp(ClientPrefs.VolumeVoice, 0.0F, 1.0F));
            AudioCtrl.SetMainVolume(Mathf.Clamp(ClientPrefs.VolumeMain, 0.0F, 1.0F));
        }

        public static float GetMainVolume()
        {
            return Mathf.Clamp(ClientPrefs.VolumeMain, 0.0F, 1.0F);
        }

        public static float GetVolume(AudioType audioType)
        {
            switch (audioType)
            {
                case AudioType.Bgm:
                    return Mathf.Clamp(ClientPrefs.VolumeBgm, 0.0F, 1.0F);

                case AudioType.Sfx:
                    return Mathf.Clamp(ClientPrefs.VolumeSfx, 0.0F, 1.0F);

                case AudioType.Voice:
                    return Mathf.Clamp(ClientPrefs.VolumeVoice, 0.0F, 1.0F);
            }

            // Any type outside Bgm, Sfx and Voice, Main included, reports full volume here; use
            // GetMainVolume for the stored main value.
            return 1.0F;
        }

        public static void SetMainVolume(float v)
        {
            // Setting the main volume also overwrites every other type with the same value; for
            // example, 0.4 sets and saves main, bgm, sfx and voice all to 0.4.
            AudioType[] audioTypes = (AudioType[])Enum.GetValues(typeof(AudioType));

            foreach (AudioType audioType in audioTypes)
            {
                if (audioType == AudioType.Main)
                {
                    AudioCtrl.SetMainVolume(Mathf.Clamp(v, 0.0F, 1.0F));
                    SaveVolumeSetting(audioType, Mathf.Clamp(v, 0.0F, 1.0F));
                }
                else
                {
                    SetVolume(audioType, Mathf.Clamp(v, 0.0F, 1.0F));
                }
            }
        }

        public static void SetVolume(AudioType audioType, float v)
        {
            // For AudioType.Main, AudioCtrl.SetVolume changes nothing, but the value is still
            // saved as VolumeMain.
            AudioCtrl.SetVolume(audioType, Mathf.Clamp(v, 0.0F, 1.0F));
            SaveVolumeSetting(audioType, Mathf.Clamp(v, 0.0F, 1.0F));
        }

        private static void SaveVolumeSetting(AudioType audioType, float v)
        {
            switch (audioType)
            {
                case AudioType.Bgm:
                    ClientPrefs.VolumeBgm = v;
                    break;

                case AudioType.Sfx:
                    ClientPrefs.VolumeSfx = v;
                    break;

                case AudioType.Voice:
                    ClientPrefs.VolumeVoice = v;
                    break;

                case AudioType.Main:
                    ClientPrefs.VolumeMain = v;
                    break;

                default:
                    break;
            }
        }
    }
}
