/*
 * Command and error codes for channel RPCs.
 */
namespace Game.Play.Channel
{
    public enum RpcCmd
    {
        //登录后请求进入频道
        EnterRply = 0x02,
        //告知播放器，其频道号所在的频道已经不存在，需要更换频道号
        UpdateChno = 0x31,
        //请求当前频道人数
        CntReq = 0x41,
        /// <summary>
        /// Each reply is its request plus one: CntReq 0x41 gets 0x42, and ChangeReq 0x61 gets 0x62.
        /// </summary>
        CntRply = 0x42,
        //请求转换频道，需要带上Chno
        ChangeReq = 0x61,
        ChangeRply = 0x62,
    }

    public enum RpcErrorNo
    {
        /// <summary>
        /// Errors are grouped by their high nibble. Members without a value count up from the one
        /// before, so ChnoMismatched is 0x02 and CallbackTimeout is 0x32.
        /// </summary>
        ChnoInvalid = 0x01,
        ChnoMismatched,
        ChannelInvisible = 0x11,
        ChannelUnenterable,
        ChannelAllFull,
        PlayerNotInAnyChannel = 0x21,
        ChangeToSameChannel,
        CallbackBadToken = 0x31,
        CallbackTimeout,
        CooldownNotOver = 0xff,
    }
}
