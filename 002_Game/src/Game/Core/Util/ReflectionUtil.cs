using System;
using System.Collections.Generic;
using System.Reflection;

namespace Game.Core.Util
{
    public static class ReflectionUtil
    {
        /// <summary>
        /// Every field of the type, chosen by flags, that carries an attribute of type T; a field
        /// with several such attributes gives one entry for each.
        /// </summary>
        public static FieldAttributeInfo[] GetFieldAttributes<T>(Type type, BindingFlags flags) where T : Attribute
        {
            var infos = new List<FieldAttributeInfo>();
            foreach (FieldInfo field in type.GetFields(flags))
            {
                foreach (object attr in field.GetCustomAttributes(typeof(T), false))
                {
                    infos.Add(new FieldAttributeInfo(field, (Attribute)attr));
                }
            }
            return infos.ToArray();
        }
    }
}
