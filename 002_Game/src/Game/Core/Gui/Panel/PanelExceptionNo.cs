/*
 * Panel error codes numbered 34 through 39, covering controller setup, panel base lookup, internal
 * failures, and builder timeouts or errors.
 */
namespace Game.Core.Gui.Panel
{
    public static class PanelExceptionNo
    {
        public const int CTRL_INITIATE_FAILED = 34;
        public const int CTRL_GET_PANEL_BASE_FAILED = 35;
        public const int INTERNAL_UNHANDLED_ERROR = 36;
        public const int INTERNAL_ASSET_ERROR = 37;
        public const int BUILDER_ASYNC_OP_TIMEOUT = 38;
        public const int BUILDER_ASYNC_OP_ERROR = 39;
    }
}
