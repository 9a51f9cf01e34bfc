using System;
using System.Reflection;

namespace Game.Core.Util
{
    /// <summary>
    /// A field together with one attribute found on it.
    /// </summary>
    public sealed class FieldAttributeInfo
    {
        public FieldAttributeInfo(FieldInfo field, Attribute attr)
        {
            Field = field;
            Attr = attr;
        }

        public FieldInfo Field { get; private set; }

        public Attribute Attr { get; private set; }
    }
}
