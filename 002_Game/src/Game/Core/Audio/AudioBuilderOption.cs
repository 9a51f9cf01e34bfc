/*
 * Bit-flag audio build options; None is zero and Looping the only bit.
 */
namespace Game.Core.Audio
{
    using System;

    [Flags]
    public enum AudioBuilderOption
    {
        None = 0,
        Looping = 1
    }
}
