/*
 * Action codes 1 to 9: seven modify game state, and two invoke a battle or an interaction.
 */
namespace Game.Play.Event
{
    public enum ActionDefine
    {
        ModifyMainCharRS = 1,
        ModifySideCharRS = 2,
        ModifySchedule = 3,
        ModifyGold = 4,
        ModifyItem = 5,
        ModifyAttribute = 6,
        InvokeBattle = 7,
        InvokeInteraction = 8,
        ModifyMap = 9,
    }
}
