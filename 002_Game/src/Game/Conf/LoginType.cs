namespace Game.Conf
{
    //通过配置文件的登陆方式
    public enum LoginType
    {
        /// <summary>
        /// This is the first member and so has value 0, which an unset LoginType field also holds.
        /// </summary>
        ThroughEditorUsername, //编辑器直接登录
        ThroughFrontend, //外部流程登录
    }
}
