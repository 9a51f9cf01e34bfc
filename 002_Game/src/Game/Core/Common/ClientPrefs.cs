/*
 * Stores client settings in Unity PlayerPrefs under fixed keys. The login id, tutorial step,
 * download data and notification ids are stored as strings, and each of their setters calls
 * PlayerPrefs.Save at once. The volumes are floats defaulting to 1 and the two chat settings are
 * ints defaulting to 0; their setters do not call Save.
 */
using UnityEngine;

namespace Game.Core.Common
{
    /// <summary>
    /// Client端的資料儲存
    /// </summary>
    public static class ClientPrefs
    {
        private const string _PREFS_LOGIN_AUID = "LoginAuid";

        private const string _TUTORIAL_STEP = "TutorialStep";
        private const string _DOWNLOAD_DATA = "DownloadData";

        private const string _PUSH_NOTIFICATION_IDS = "PushNotificationIds";
        private const int _PREFS_PROGRESS_DATA_MAX = 100;

	private const string _VOLUME_BGM = "VolumeSettingBgm";
	private const string _VOLUME_SFX = "VolumeSettingSfx";
	private const string _VOLUME_VOICE = "VolumeSettingVoice";
	private const string _VOLUME_MAIN = "VolumeSettingMain";

	private const string _SHOW_CHAT_MESSAGE = "ShowChatMessage";
	private const string _PLAY_CHAT_SOUND = "PlayChatSound";

        /// <summary>
        /// 取得/儲存系統的Auid
        /// </summary>
        public static string LoginAuid
        {
            // Returns null when the key has never been written.
            get { return PlayerPrefs.GetString(_PREFS_LOGIN_AUID, null); }
            set { PlayerPrefs.SetString(_PREFS_LOGIN_AUID, value); PlayerPrefs.Save(); }
        }

        /// <summary>
        /// 教學進度
        /// </summary>
        public static int TutorialStep
        {
            get
            {
                var result = PlayerPrefs.GetString(_TUTORIAL_STEP, null);
                var tutorial = 1;
                // The step is stored as text, and a missing key or a value that does not parse
                // reads as 1.
                return int.TryParse(result, out tutorial) ? (tutorial) : (1);
            }
            set { PlayerPrefs.SetString(_TUTORIAL_STEP, value.ToString()); PlayerPrefs.Save(); }
        }

        /// <summary>
        /// 載入歷程data
        /// </summary>
        public static string DownLoadData
        {
            get { return PlayerPrefs.GetString(_DOWNLOAD_DATA, null); }
            // The setter calls ToString on value, so assigning null throws NullReferenceException;
            // the same holds for PushNotificationIds.
            set { PlayerPrefs.SetString(_DOWNLOAD_DATA, value.ToString()); PlayerPrefs.Save(); }
        }

        /// <summary>
        /// Notification
        /// </summary>
        public static string PushNotificationIds
        {
            get { return PlayerPrefs.GetString(_PUSH_NOTIFICATION_IDS, null); }
            set { PlayerPrefs.SetString(_PUSH_NOTIFICATION_IDS, value.ToString()); PlayerPrefs.Save(); }
        }


	public static float VolumeBgm
	{
			get { return PlayerPrefs.GetFloat(_VOLUME_BGM, 1f); }
			// Because this setter does not call Save, the value reaches disk only on a later
			// PlayerPrefs.Save or when Unity saves on a normal exit; the other volume and chat
			// setters behave the same way.
			set { PlayerPrefs.SetFloat(_VOLUME_BGM, value); }
	}

	public static float VolumeSfx
	{
			get { return PlayerPrefs.GetFloat(_VOLUME_SFX, 1f); }
			set { PlayerPrefs.SetFloat(_VOLUME_SFX, value); }
	}

	public static float VolumeVoice
	{
			get { return PlayerPrefs.GetFloat(_VOLUME_VOICE, 1f); }
			set { PlayerPrefs.SetFloat(_VOLUME_VOICE, value); }
	}

	public static float VolumeMain
	{
			get { return PlayerPrefs.GetFloat(_VOLUME_MAIN, 1f); }
			set { PlayerPrefs.SetFloat(_VOLUME_MAIN, value); }
	}

	public static int ShowChatMessage
	{
		// GetInt with no default gives 0 when the key is missing.
		get { return PlayerPrefs.GetInt(_SHOW_CHAT_MESSAGE); }
		set { PlayerPrefs.SetInt(_SHOW_CHAT_MESSAGE, value); }
	}

	public static int PlayChatSound
	{
		get { return PlayerPrefs.GetInt(_PLAY_CHAT_SOUND); }
		set { PlayerPrefs.SetInt(_PLAY_CHAT_SOUND, value); }
	}
    }
}
