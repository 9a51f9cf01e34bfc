/*
 * Bit-flag effect build options; Hiding is the only bit.
 */
namespace Game.Core.Fx
{
    using System;

    [Flags]
    public enum FxBuilderOption
    {
        None = 0,
        Hiding = 1
    }
}
