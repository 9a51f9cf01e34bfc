/*
 * Hidden attribute values by type. Reads of missing types return 0 without storing it, and the
 * setter turns negatives into 0 and skips writes that would not change the value.
 */
using System.Collections.Generic;

namespace Game.Play.Attrs
{
    public class InvisibleAttrs
    {
        private Dictionary<InvisibleAttrType, int> _attrs;

        public InvisibleAttrs()
        {
            _attrs = new Dictionary<InvisibleAttrType, int>();
        }

        public int this[InvisibleAttrType type]
        {
            get {
                return _attrs.ContainsKey(type) ? _attrs[type] : 0;
            }
            set {
                int old_value = 0;
                if (_attrs.ContainsKey(type)) {
                    old_value = _attrs[type];
                }
                if (value < 0) {
                    value = 0;
                }
                if (old_value == value) {
                    return;
                }
                _attrs[type] = value;
            }
        }
    }
}
