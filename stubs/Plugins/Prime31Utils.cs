// Stand-in for the plug-ins' helper Prime31.Utils: logs the object it is given, as JSON.
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(JsonConvert.SerializeObject(obj));
        }
    }
}
