/*
 * Serializable collections for Unity: a list wrapper, and a dictionary kept as two parallel key
 * and value lists that Unity can save. Outside play mode every dictionary operation works on those
 * lists directly. In play mode the first access copies them into a Dictionary, and every later
 * operation uses only that Dictionary. In player builds the lists are then dropped; in the editor
 * they stay but no longer follow play-mode changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Game.Core.Common
{
    /// <summary>
    /// Unity 下防止无法序列化泛型
    /// 特化序列化容器
    /// </summary>
    [Serializable]
    public class SerializableDoubleListOfString : SerializableDoubleList<string>
    {

    }

    [Serializable]
    public class SerializableDoubleList<T>
    {
        #region Interface Method

        public T this[int i]
        {
            get { return _list[i]; }
            set { _list[i] = value; }
        }

        public List<T> List { get { return _list; } }

        public int Count { get { return _list.Count; } }

        public void Add(T item)
        {
            _list.Add(item);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public bool Contains(T item)
        {
            return _list.Contains(item);
        }

        public bool Remove(T item)
        {
            return _list.Remove(item);
        }
        #endregion

        #region Private

        [SerializeField]
        private List<T> _list = new List<T>();

        #endregion
    }

    /// <summary>
    /// Unity 下防止无法序列化泛型
    /// 特化序列化容器
    /// </summary>
    [Serializable]
    public class SerializableDicOfStringString : SerializableDicBase<String, String>
    {

    }

    /// <summary>
    /// Unity 下防止无法序列化泛型
    /// 特化序列化容器
    /// </summary>
    [Serializable]
    public class SerializableDicOfStringStringList : SerializableDicBase<String, SerializableDoubleListOfString>
    {

    }

    /// <summary>
    /// Unity 下防止无法序列化泛型
    /// 特化序列化容器
    /// </summary>
    [Serializable]
    public class SerializableDicOfStringAssetBundleInfo : SerializableDicBase<String, Asset.AssetBundleInfo>
    {
        
    }

    /// <summary>
    /// Unity 下防止无法序列化泛型
    /// 特化序列化容器
    /// </summary>
    [Serializable]
    public class SerializableDicOfStringInt : SerializableDicBase<String, int>
    {

    }

    /// <summary>
    /// Unity 下防止无法序列化泛型
    /// 提供Unity环境序列化基类
    /// </summary>
    [Serializable]
    public abstract class SerializableDicBase<TKey, TValue> : IEnumerable, IEnumerable<KeyValuePair<TKey, TValue>>
    {
        #region Interface Method

        /// <summary>
        /// Non-generic enumeration forwards to the generic enumerator, so both follow the same
        /// play-mode switch.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public TValue this[TKey key]
        {
            get 
            {
                // In play mode this reads the converted Dictionary, so a missing key throws
                // KeyNotFoundException.
                if (Application.isPlaying)
                {
                    ConvertRealDic();
                    return _realDic[key];
                }
                else
                {
                    // A missing key gives IndexOf -1, so _values[-1] throws
                    // ArgumentOutOfRangeException here.
                    var index = _keys.IndexOf(key);
                    var value = _values[index];
                    return value;
                }
            }
            set
            {
                if (Application.isPlaying)
                {
                    ConvertRealDic();
                    _realDic[key] = value;
                }
                else
                {
                    // Overwrites the value at the key's position, or appends a new key and value
                    // to both lists so they stay aligned.
                    if (_keys.Contains(key))
                    {
                        var index = _keys.IndexOf(key);
                        _values[index] = value;
                    }
                    else
                    {
                        _keys.Add(key);
                        _values.Add(value);
                    }
                }
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                if (Application.isPlaying)
                {
                    ConvertRealDic();
                    return _realDic.Keys;
                }
                else
                {
                    // Returns the live serialized list, so changing it changes the stored keys.
                    return _keys;
                }
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                if (Application.isPlaying)
                {
                    ConvertRealDic();
                    return _realDic.Values;
                }
                else
                {
                    return _values;
                }
            }
        }

        public int Count
        {
            get
            {
                if (Application.isPlaying)
                {
                    ConvertRealDic();
                    return _realDic.Count;
                }
                else
                {
                    // Pairs exist only up to the shorter list: 3 keys and 2 values count as 2,
                    // matching the enumerator.
                    return Math.Min(_keys.Count, _values.Count);
                }
            }
        }

        public bool ContainsKey(TKey key)
        {
            if (Application.isPlaying)
            {
                ConvertRealDic();
                return _realDic.ContainsKey(key);
            }
            else
            {
                return _keys.Contains(key);
            }
        }

        public bool ContainsValue(TValue value)
        {
            if (Application.isPlaying)
            {
                ConvertRealDic();
                return _realDic.ContainsValue(value);
            }
            else
            {
                return _values.Contains(value);
            }
        }

        /// <summary>
        /// Playing 下使用，转换为Dic
        /// </summary>
        public void ConvertRealDic()
        {
            // Builds the Dictionary only once, because _realDic stays non-null afterwards. Keys
            // are read in order, so a duplicated key keeps its last value: keys [a, a] with values
            // [1, 2] give a = 2. Each key index is also read from _values, so there must be at
            // least as many values as keys.
            if (Application.isPlaying && _realDic == null)
            {
                _realDic = new Dictionary<TKey, TValue>();
                for (var i = 0; i < _keys.Count; i++)
                {
                    _realDic[_keys[i]] = _values[i];
                }
                // In a player build the serialized lists are released after copying; in the editor
                // they are kept, holding the data as it was loaded.
                if (!Application.isEditor)
                {
                    _keys.Clear(); _keys = null; 
                    _values.Clear(); _values = null; 
                }
            }
        }

        public void Clear()
        {
            if (Application.isPlaying)
            {
                ConvertRealDic();
                if (_realDic != null)
                {
                    _realDic.Clear();
                }
            }
            else
            {
                _keys.Clear();
                _values.Clear();
            }
        }

        public void Add(TKey key, TValue value)
        {
            if (Application.isPlaying)
            {
                ConvertRealDic();
                _realDic.Add(key, value);
            }
            else
            {
                // Rejects a duplicate key with ArgumentException, as Dictionary.Add does in play
                // mode.
                if (_keys.Contains(key)) { throw new ArgumentException(string.Format("Have same key = {0}", key)); }

                _keys.Add(key);
                _values.Add(value);
            }
        }

        public bool Remove(TKey key)
        {
            if (Application.isPlaying)
            {
                ConvertRealDic();
                return _realDic.Remove(key);
            }
            else
            {
                if (!_keys.Contains(key)) { return false; }

                // The index is taken before removal, and List.Remove deletes the first match at
                // that same index, so both lists stay aligned.
                var index = _keys.IndexOf(key);
                _keys.Remove(key);
                _values.RemoveAt(index);
                return true;
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            if (Application.isPlaying)
            {
                ConvertRealDic();
                foreach (var pair in _realDic)
                {
                    yield return pair;
                }
            }
            else
            {
                using (var keyEnu = _keys.GetEnumerator())
                {
                    using (var valEnu = _values.GetEnumerator())
                    {
                        // Stops at the end of the shorter list, so unmatched trailing keys or
                        // values are skipped.
                        while (keyEnu.MoveNext() && valEnu.MoveNext())
                        {
                            var key = keyEnu.Current;
                            var value = valEnu.Current;
                            yield return new KeyValuePair<TKey, TValue>(key, value);
                        }
                    }
                }
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Null until the first play-mode access; once set, it replaces the lists as the data every
        /// operation uses.
        /// </summary>
        private Dictionary<TKey, TValue> _realDic;

        [SerializeField]
        private List<TKey> _keys = new List<TKey>();

        [SerializeField]
        private List<TValue> _values = new List<TValue>();

        #endregion
    }
}
