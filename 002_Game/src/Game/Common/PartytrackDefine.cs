/*
 * Holds the Partytrack app identifiers and event IDs and wraps the Partytrack calls.
 * PartytrackLaunch.Start picks the free or paid app ID and key from the runtime config and starts
 * tracking once, guarded by the static IsStarted flag. SendEvent maps a PartyEventType to an ID
 * through GetEventID and sends it.
 */
using Game.Conf;
using Game.Core.Common;
using Game.Core.Conf;
using UnityEngine;

namespace Game.Common
{
    public class PartytrackDefine
    {
        public const int AppID = 0;
        public const int FreeAppID = 0;
        public const int MyCardEventID = 30648;
        public const int CreateRoleEventID = 30649;

        public const string AppKey = "YOUR_PARTYTRACK_APP_KEY";
        public const string FreeAppKey = "YOUR_PARTYTRACK_FREE_APP_KEY";

        /// <summary>
        /// PartytrackLaunch.Start sets this after the first start so that later calls skip
        /// Partytrack.start; SendEvent does not check it.
        /// </summary>
        public static bool IsStarted = false;

        /// <summary>
        /// Each row is indexed by a PartyEventType value, and GetEventID always reads column 0 of
        /// that row.
        /// </summary>
        private static int[,] _eventIDs = 
        {
            { MyCardEventID, 0                   }, // Mycard   
            { CreateRoleEventID, 30665 } // Android, Apple
        };

        public static int GetEventID(PartyEventType type)
        {
            int index = ((int)type);
            if (index > _eventIDs.Length)
            {
                return 0;
            }

            int rowIndex = 0;  // 目前不論哪個渠道，Event ID都相同

            return _eventIDs[index, rowIndex];
        }
    }

    /// <summary>
    /// 資訊科的Party Track追蹤行為
    /// </summary>
    public class PartytrackLaunch
    {
        private static bool CanLaunch
        {
            get
            {
                // Always true, so the guards in Start and SendEvent never return early.
                return true;
            }
        }

        public static void Start()
        {
            if (!CanLaunch)
            {
                return;
            }

            ConfigSetup redirect = SingletonBase<ConfigManager>.Instance.GetConfig<ConfigSetup>();

            if (!PartytrackDefine.IsStarted)
            {
                // IsFreeApp selects the free ID and the free key together; otherwise both the paid
                // ID and the paid key are used.
                Partytrack.start(redirect.Runtime.IsFreeApp ? PartytrackDefine.FreeAppID : PartytrackDefine.AppID, redirect.Runtime.IsFreeApp ? PartytrackDefine.FreeAppKey : PartytrackDefine.AppKey);
                PartytrackDefine.IsStarted = true;
            }
        }

        public static void SendEvent(PartyEventType type)
        {
            if (!CanLaunch)
            {
                return;
            }
            
            int eventID = PartytrackDefine.GetEventID(type);
            Partytrack.sendEvent(eventID);
        }
    }
}
