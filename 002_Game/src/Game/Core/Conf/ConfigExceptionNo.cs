/*
 * One configuration error code, 1, for internal asset failures.
 */
namespace Game.Core.Conf
{
    public static class ConfigExceptionNo
    {
        public const int INTERNAL_ASSET_ERROR = 1;
    }
}
