/*
 * Holds basic attribute values by type, treating a missing type as 0 and storing only non-negative
 * values.
 */
using System.Collections.Generic;

namespace Game.Play.Attrs
{
    public sealed class BasicAttrs
    {
        /// <summary>
        /// Hold basic attributes
        /// </summary>
        private Dictionary<BasicAttrType, int> _attrs;

        public BasicAttrs()
        {
            _attrs = new Dictionary<BasicAttrType, int>();
        }

        public int this[BasicAttrType type]
        {
            get {
                // Reading a missing type stores 0, so that type appears in IterateAttrs
                // afterwards.
                if (!_attrs.ContainsKey(type)) {
                    _attrs[type] = 0;
                }
                return _attrs[type];
            }
            // Negative values become 0, and an unchanged value is not written. Setting 0 on a
            // missing type therefore adds no entry, while -5 on a type holding 7 stores 0.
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

        /// <summary>
        /// Yields the live pairs lazily. Reading an unset type through the indexer during
        /// enumeration adds a key, which makes the enumerator throw.
        /// </summary>
        public IEnumerable<KeyValuePair<BasicAttrType, int>> IterateAttrs()
        {
            foreach (KeyValuePair<BasicAttrType, int> pair in _attrs) {
                yield return pair;
            }
        }
    }
}
