/*
 * String keys "1" to "3" naming the three sections carried in each battle RPC message.
 */
namespace Game.Play.Battle
{
    //每次RPC消息的字段
    public static class BattleRpcPattern
    {
        public const string BaseInfo = "1";
        public const string PerformInfo = "2";
        public const string RewardInfo = "3";
    }
}
