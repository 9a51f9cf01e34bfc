// Stand-in for the MyCard/UJ prepaid store plug-in: the store page opens and closes with nothing paid.
using System;

/// <summary>
/// In the global namespace, so the callers outside Game.Conf reach this plug-in, while the code in Game.Conf reaches
/// its own serialized Game.Conf.UJPlugin settings.
/// </summary>
public class UJPlugin
{
    private static UJPlugin _instance;

    public static bool TestMode;

    public static UJPlugin Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UJPlugin();
            }
            return _instance;
        }
    }

    public StoreLogin Login_UJMPStore { get; } = new StoreLogin();

    /// <summary>Closes the store's web view; the stand-in opens none.</summary>
    public void DestroyWebView()
    {
    }

    /// <summary>The store's sign-in page.</summary>
    public class StoreLogin
    {
        /// <summary>Opens the store at the URL; the player leaves it having paid nothing, and onClosed runs.</summary>
        public void toLogin(string url, Action onClosed)
        {
            onClosed();
        }
    }
}
