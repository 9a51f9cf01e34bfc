/*
 * Converts between the current local time and integer second counts measured from the Unix epoch.
 */
using System;

namespace Game.Core.Common
{
    public class ConstTime
    {
        public ConstTime()
        {
        }

        /// <summary>
        /// 取得現在時間戳
        /// </summary>
        /// <returns></returns>
        public static int GetNowTimeStamp()
        {
            // The cast drops the fractional seconds.
            return (int)(GetNowTimeStampSeconds());
        }
        
        /// <summary>
        /// 取得現在時間戳(單位: 秒)
        /// </summary>
        /// <returns></returns>
        public static double GetNowTimeStampSeconds()
        {
            // new DateTime(1970, 1, 1) has an unspecified kind, which ToLocalTime treats as UTC,
            // so this difference of two local times gives roughly the seconds since the epoch.
            TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1).ToLocalTime();
            return ts.TotalSeconds;
        }

        /// <summary>
        /// 將timestamp時間戳轉換成DateTime
        /// </summary>
        /// <returns></returns>
        public static System.DateTime GetDateTimeByInt(int timeStamp)
        {
            DateTime dtStart = new DateTime(1970, 1, 1).ToLocalTime();
            DateTime dtFromT = dtStart.AddSeconds(timeStamp);
            return dtFromT;
        }
    }
}
