/*
 * Bit-flag character build options; each member is its own bit, so they can be combined.
 */
namespace Game.Core.Model.Character
{
    using System;

    [Flags]
    public enum CharBuilderOption
    {
        None = 0,
        PreservePrototype = 1,
        Hiding = 2,
        NoShadow = 4
    }
}
