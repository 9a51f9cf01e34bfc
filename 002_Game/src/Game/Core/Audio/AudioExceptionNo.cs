/*
 * Audio load and build error codes in two groups, 1 and 2, then 16 through 22, leaving 3 to 15
 * unassigned.
 */
namespace Game.Core.Audio
{
    public static class AudioExceptionNo
    {
        public const int NO_CLIP_TO_LOAD = 1;
        public const int NO_CLIP_LOADED = 2;
        public const int UNKNOWN_AUDIO_TYPE = 16;
        public const int ZERO_CLIP_TO_BUILD = 17;
        public const int CTRL_INITIATE_FAILED = 18;
        public const int BUILDER_ASYNC_OP_TIMEOUT = 19;
        public const int BUILDER_ASYNC_OP_ERROR = 20;
        public const int INTERNAL_ASSET_ERROR = 21;
        public const int INTERNAL_UNHANDLED_ERROR = 22;
    }
}
