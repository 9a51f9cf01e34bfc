/*
 * Config file names as string constants: five general ones, plus one kept in a separate class for
 * editor use.
 */
namespace Game.Core.Conf
{
    //配置文件名称
    public static class ConfigNameDefine
    {
        public const string CONFIG_GENERAL = "general_config";
        public const string CONFIG_BILLING = "billing_config";
        public const string CONFIG_PATCH = "patch_config";
        public const string CONFIG_SETUP = "setup_config";
        public const string CONFIG_WEB_APIS = "webapis_config";
    }

    //编辑器使用的配置文件名称
    public static class EditorUseConfigNameDefine
    {
        public const string CONFIG_RESOURCE = "editor_resource_config";
    }
}
