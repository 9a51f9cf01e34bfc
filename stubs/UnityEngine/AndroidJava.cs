// Stand-in for the Unity engine (UnityEngine): AndroidJavaObject and AndroidJavaClass; there is no Java here, every call
// answers the default, but for the device's network query: the device is online, the servers are on this machine.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (methodName == "isNetworkAvailable" && typeof(ReturnType) == typeof(bool))
            {
                return (ReturnType)(object)true;
            }
            return default(ReturnType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return default(FieldType);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }
}
