/*
 * Event exception numbers, request and reply commands, and the callback interface for event
 * results.
 */
namespace Game.Play.Event
{
    public static class EventExceptionNo
    {
        /// <summary>
        /// A single const declaration defines all eight numbers, separated by commas.
        /// </summary>
        public const int INVALID_RESULT_HANDLER = 1,
            BAD_TRIGGERING_STATUS = 2,
            RPC_ASYNC_OP_TIMEOUT = 16,
            RPC_ASYNC_OP_ERROR = 17,
            RPC_UNKNOWN_ERROR = 33,
            RPC_POLL_ERROR = 34,
            RPC_TRIGGER_ERROR = 35,
            RPC_FINISH_ERROR = 36;
    }

    public enum RpcRequestCmd
    {
        Poll = 17,
        Finish = 18,
        Trigger = 49,
    }

    public enum RpcReplyCmd
    {
        Result = 33,
        Empty = 34,
    }

    /// <summary>
    /// There are two callbacks: OnEventResult receives an EventResult, and OnEventEmpty takes
    /// nothing. Their names pair with the reply commands Result 33 and Empty 34.
    /// </summary>
    public interface IEventResultHandler
    {
        void OnEventResult(EventResult result);
        void OnEventEmpty();
    }
}
