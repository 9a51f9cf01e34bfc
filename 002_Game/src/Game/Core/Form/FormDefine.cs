using UnityEngine;

namespace Game.Core.Form
{
    //界面相关的定义
    public static class FormDefine
    {
        //declare floating windows all dismissed check time , default is 5 minute;
        public const float tableCkeckTime = 5 * 60F;
    }
}
