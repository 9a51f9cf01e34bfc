/*
 * Character error codes grouped in ranges 1–2, 16–19, 32–42 and 48–49, plus enums listing the
 * character types and body part types.
 */
namespace Game.Core.Model.Character
{
    public static class CharExceptionNo
    {
        public const int HP_NOT_FOUND = 1;
        public const int MATERIAL_NOT_FOUND = 2;
        public const int NO_PART_TO_LOAD = 16;
        public const int NO_PART_LOADED = 17;
        public const int NO_ANIM_CLIP_TO_LOAD = 18;
        public const int NO_ANIM_CLIP_LOADED = 19;
        public const int UNKNOWN_CHAR_TYPE = 32;
        public const int UNKNOWN_ASSET_TYPE = 33;
        public const int ZERO_PART_TO_BUILD = 34;
        public const int ESSENTIAL_PART_MISSING = 35;
        public const int CONFIG_NOT_ATTACHED = 36;
        public const int CTRL_INITIATE_FAILED = 37;
        public const int BUILDER_ASYNC_OP_TIMEOUT = 38;
        public const int BUILDER_ASYNC_OP_ERROR = 39;
        public const int INTERNAL_ASSET_ERROR = 40;
        public const int INTERNAL_BUILDING_ERROR = 41;
        public const int INTERNAL_UNHANDLED_ERROR = 42;
        public const int PART_CONFIG_NOT_FOUND = 48;
        public const int PART_MAIN_MATERIAL_NOT_FOUND = 49;
    }

    /// <summary>
    /// Three character kinds with implicit values 0 to 2, so default(CharType) is Avg.
    /// </summary>
    public enum CharType
    {
        Avg,
        Bat,
        Sdx
    }

    /// <summary>
    /// Five part kinds from 0 to 4; Base comes first, so default(CharPartType) is Base.
    /// </summary>
    public enum CharPartType
    {
        Base,
        Body,
        Face,
        Hair,
        Mouth
    }
}
