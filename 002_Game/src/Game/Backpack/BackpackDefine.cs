/*
 * Maps mount types to system-message ids and turns those ids into display text through
 * SysMsgDesignTable. The int overloads reject values that MountType does not define, returning 0
 * or an empty string.
 */
using System;
using System.Collections.Generic;

using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Component;
using UnityEngine;
namespace Game.Backpack
{
    public static class BackpackDefine
    {
        /// <summary>
        /// Only these three mount types have entries. Any other type gives id 0 and empty text.
        /// </summary>
        static Dictionary<MountType, int> _mountTypeStrId = new Dictionary<MountType, int>(){
            {MountType.Power, 311},
            {MountType.Endurance, 312},
            {MountType.Agility, 313}
        };
        /// <summary>
        /// Returns an empty string when the table has no row for the id.
        /// </summary>
        private static string GetSysMsgString(int id)
        {
            string res = string.Empty;
            SysMsgDesignTable table = DesignTableManager.Instance.GetDesignTable<SysMsgDesignTable>();
            SysMsgDesignData data = table.GetDesignData(id);
            if (data != null)
            {
                res = data.text;
            }
            return res;
        }

        public static int GetMountTypeLblStringId(int mountType)
        {
            // The IsDefined check is needed because casting any int to an enum succeeds even when
            // no member matches.
            if (!Enum.IsDefined(typeof(MountType), mountType))
                return 0;
            return GetMountTypeLblStringId((MountType)mountType);
        }
        public static int GetMountTypeLblStringId(MountType mountType)
        {
            int res = 0;
            if (_mountTypeStrId.ContainsKey(mountType))
            {
                res = _mountTypeStrId[mountType];               
            }
            return res;
        }
        public static string GetMountTypeStr(int mountType)
        {
            if (!Enum.IsDefined(typeof(MountType), mountType))
                return string.Empty;
            return GetMountTypeStr((MountType)mountType);
        }
        public static string GetMountTypeStr(MountType mountType)
        {
            string res = string.Empty;
            if (_mountTypeStrId.ContainsKey(mountType))
            {
                res = GetSysMsgString(_mountTypeStrId[mountType]);
            }
            return res;
        }
    }
}
