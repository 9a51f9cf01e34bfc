/*
 * Clothes commands and reply errors. Each reply is its request plus one, for example 0x11 and
 * 0x12.
 */
namespace Game.Play.Clothes
{
    public enum ClothesRpcCmd
    {
        ClothesReq = 0x01,
        ClothesRply = 0x02,
        ChangeClohesReq = 0x11,
        ChangeClothesRply = 0x12,
    }

    public enum ClothesRpcErrno
    {
        Success,
        DoesntOwnClothes = 0x11,
        WrongItemId = 0x21,
        InconsistentCharacter = 0x31,
        CooldownNotOver = 0xff,
    }
}
