/*
 * Wraps calls from Unity into a native Android library class through JNI, caching each Java handle
 * in a static field so it is looked up only once. The SolbeNix accessor creates the library class
 * on first use and initializes it with the current activity. Every wrapper method below goes
 * through that accessor, so whichever one is called first also runs the initialization.
 */
using UnityEngine;

namespace SolbeNix
{
    public static class AndroidBinding
    {
        private static AndroidJavaClass player = null;
        private static AndroidJavaObject activity;
        private static AndroidJavaClass solbenix;

        public static AndroidJavaClass UnityPlayer
        {
            get
            {
                if (player == null)
                {
                    player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                }
                return player;
            }
        }

        public static AndroidJavaObject Activity
        {
            get
            {
                if (activity == null)
                {
                    activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                }
                return activity;
            }
        }

        public static AndroidJavaClass SolbeNix
        {
            get
            {
                if (solbenix == null)
                {
                    // The handle is stored before initLibrary is called, so the SolbeNix access on
                    // the next line sees a non-null field and does not re-enter this branch.
                    solbenix = new AndroidJavaClass("com.telveza.solbenix.android.lib.SolbeNix");
                    SolbeNix.CallStatic("initLibrary", Activity);
                }
                return solbenix;
            }
        }

        public static void ResumeLibrary()
        {
            SolbeNix.CallStatic("resumeLibrary");
        }

        public static bool IsApkSigned()
        {
            return SolbeNix.CallStatic<bool>("isApkSigned");
        }

        public static bool IsMalwareDetected()
        {
            return SolbeNix.CallStatic<bool>("isMalwareDetected");
        }

        public static string[] GetGoogleAccountArray()
        {
            return SolbeNix.CallStatic<string[]>("getGoogleAccountArray");
        }

        public static bool IsNetworkAvailable()
        {
            return SolbeNix.CallStatic<bool>("isNetworkAvailable");
        }

        public static NetworkType GetActiveNetworkType()
        {
            // The native int is cast straight to NetworkType, and a value with no matching member
            // still casts without error.
            return (NetworkType)SolbeNix.CallStatic<int>("getActiveNetworkType");
        }

        public static bool EnterImmersiveFullScreenMode()
        {
            return SolbeNix.CallStatic<bool>("enterImmersiveFullScreenMode", Activity);
        }
    }
}
