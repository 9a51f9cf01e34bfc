/*
 * Per-type audio root folders, made by appending bgm, sfx and voice to FilePath.AudioPath.
 */
using Game.Core.Common;

namespace Game.Core.Audio
{
    public static class AudioPathDefine
    {
        public static readonly string BgmRoot = FilePath.AudioPath + "/bgm";
        public static readonly string SfxRoot = FilePath.AudioPath + "/sfx";
        public static readonly string VoiceRoot = FilePath.AudioPath + "/voice";
    }
}
