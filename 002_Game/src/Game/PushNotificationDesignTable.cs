using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// ТјетЈЉжђџуЪЦУ«ЙУ«АУАе
            /// </summary>
            public class PushNotificationDesignTable : DesignTable<PushNotificationDesignData>
            {
                public PushNotificationDesignTable()
                {
                    // The rows come from the "push_notification" data file.
                    fileName = "push_notification";
                }
            }
        }
    }
}
