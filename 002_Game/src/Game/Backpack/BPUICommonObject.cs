/*
 * Fixed-size local pool of highlight objects, where each object is a copy of this component's own
 * GameObject. Pooled objects are attached to and detached from target transforms. The pool is
 * built lazily on the first AttachTo, DetachFrom or Reset. At that point it records the object's
 * starting parent and world position and creates _num entries, all inactive. _attached tracks
 * which transform each entry is currently attached to, with null meaning free.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Backpack
{
    /// <summary>
    /// 用于白色装备对象本地对象池
    /// </summary>
    public sealed class BPUICommonObject : MonoBehaviour
    {
        /// <summary>
        /// Pool size. With zero or less the pool is empty and AttachTo has no effect.
        /// </summary>
        [SerializeField]
        private int _num;

        private Transform _defaultParent;
        private Vector3 _defaultPos;

        private GameObject _prefab;
        private List<GameObject> _list;
        private Dictionary<int, Transform> _attached;

        private bool _initDone = false;

        void OnDestroy()
        {
            UnInit();
        }

        private void Init()
        {
            if(_initDone)
            {
                return;
            }
            _initDone = true;

            // Captured before any entry is moved, because slot 0 is this object itself. Every
            // detached entry returns to this parent and world position.
            _defaultParent = transform.parent;
            _defaultPos = transform.position;

            _prefab = gameObject;
            _list = new List<GameObject>();
            _attached = new Dictionary<int, Transform>();
            for ( int i = 0; i < _num; ++i )
            {
                // Slot 0 reuses this GameObject. The other slots are NGUITools.AddChild copies
                // placed under the same original parent.
                if (i == 0)
                {
                    _list.Add(_prefab);
                }
                else
                {
                    _list.Add(NGUITools.AddChild(_defaultParent.gameObject, _prefab));   
                }
                _list[i].SetActive(false);
                _attached.Add(i, null);
            }
        }

        private void UnInit()
        {
            if (_initDone)
            {
                _prefab = null;
                _list.Clear();
                _list = null;
                _attached.Clear();
                _attached = null;
                _initDone = false;
            }
        }

        public void AttachTo(Transform tf)
        {
            Init();

            if (tf == null)
            {
                return;
            }

            // Claims only the first free slot, so one call attaches at most one object. A
            // transform attached twice holds two entries.
            for ( int i = 0; i < _list.Count; ++i )
            {
                if (_attached[i] != null)
                {
                    continue;
                }
                // The world position is copied after reparenting, so the object sits exactly on
                // the target.
                _list[i].transform.parent = tf;
                _list[i].transform.position = tf.position;
                _list[i].SetActive(true);
                _attached[i] = tf;
                break;
            }
        }

        public void DetachFrom(Transform tf)
        {
            Init();

            // Unlike AttachTo, this does not stop at the first match. Every entry attached to tf
            // is returned, and a null tf matches no entry.
            for ( int i = 0; i < _list.Count; ++i )
            {
                if (_attached[i] == null || _attached[i] != tf)
                {
                    continue;
                }
                _list[i].transform.parent = _defaultParent;
                _list[i].transform.position = _defaultPos;
                _list[i].SetActive(false);
                _attached[i] = null;
            }
        }

        /// <summary>
        /// 重置对象并释放引用
        /// </summary>
        public void Reset()
        {
            Init();

            // Frees every slot whatever it is attached to. Because slot 0 is this object, it is
            // then deactivated again by the last line.
            for (int i = 0; i < _list.Count; ++i)
            {
                _list[i].transform.parent = _defaultParent;
                _list[i].transform.position = _defaultPos;
                _list[i].SetActive(false);
                _attached[i] = null;
            }
            gameObject.SetActive(false);
        }
    }
}
