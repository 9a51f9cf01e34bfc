/*
 * Settings for GM commands typed into chat: the command prefix, the panel text, and the output
 * colours as six-digit hex colour strings.
 */
namespace Game.Play.Gm
{
    public static class GmCmdDefine
    {
        //在聊天框中输入这个字符和相关字段执行功能
        public const string CMD_IDENTIFIER = "/";

        //Gm界面的标题
        public const string CMD_DESCRIPTION = "";

        //Gm界面内容
        public const string CMD_HELPTEXT = "";

        //调试运行成功的信息颜色（字体）
        public const string CMD_SUCCESS_OUTPUT_COLOR_CODE = "FFFFFF";

        //调试运行失败的信息颜色（字体）
        public const string CMD_ERROR_OUTPUT_COLOR_CODE = "FF0000";
    }
}
