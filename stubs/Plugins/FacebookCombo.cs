// Stand-in for the Facebook sign-in plug-in (FacebookCombo): logs that it was started.
using UnityEngine;

namespace Prime31
{
    public static class FacebookCombo
    {
        public static void init()
        {
            Debug.Log("FacebookCombo.init");
        }
    }
}
