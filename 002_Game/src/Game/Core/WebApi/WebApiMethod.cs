namespace Game.Core.WebApi
{
    //HTTP请求方法类型
    public enum WebApiMethod
    {
        //获取
        GET = 0,

        //提交
        POST = 1,

    }
}
