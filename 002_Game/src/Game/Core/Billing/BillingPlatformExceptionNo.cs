/*
 * Billing error codes per store, with 255 for unknown errors, and platform identifiers starting at
 * 1, so the default value 0 names no platform.
 */
namespace Game.Core.Billing
{

    //Note: billing platform平台提供给客户端的错误提示，没有详细文档说明，暂定255为错误代码;
    public static class BillingPlatformExceptionNo
    {
        public const int GOOGLE_IAB_ERROR = 1;
        public const int IOS_IAP_ERROR = 2;
        public const int UNKNOW_ERROR = 255;
    }

    public enum BillingPlatformType
    {
        ANDROID = 1, IOS = 2, UJ = 3,
    }
}
