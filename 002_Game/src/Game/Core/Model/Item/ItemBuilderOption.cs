/*
 * Bit-flag item build options; Hiding is the only bit.
 */
namespace Game.Core.Model.Item
{
    using System;

    [Flags]
    public enum ItemBuilderOption
    {
        None = 0,
        Hiding = 1
    }
}
