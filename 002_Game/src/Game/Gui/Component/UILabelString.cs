/*
 * Fills the sibling UILabel with text from the system-message design table by string id,
 * formatting in any stored arguments. It runs in edit mode as well. In play mode it reads the
 * table from DesignTableManager. If that table isn't loaded yet, it asks for a preload and waits
 * in a coroutine until the manager is ready. In edit mode it loads the table asset into a static
 * field shared by all instances. SetNewIdAndChangeText skips the redraw when both the id and the
 * arguments are unchanged.
 */
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Row;
using Game.Form.Table;
using System.Collections;
using TitanUtil;
using UnityEngine;

namespace Game.Gui.Component
{
    [ExecuteInEditMode]
    [AddComponentMenu("DravoRia/interaction/UILabelString")]
    [RequireComponent(typeof(UILabel))]
    public class UILabelString : MonoBehaviour
    {
        public int StringID
        {
            get { return _stringID; }
        }

        [SerializeField]
        private int _stringID;

        /// <summary>
        /// Arguments passed to string.Format with the table text. With text "Got {0} gold" and args
        /// [5], the label reads "Got 5 gold".
        /// </summary>
        private object[] _strArgs;

        private UILabel _label;

        /// <summary>
        /// 用于非运行时显示
        /// </summary>
        private static SysMsgDesignTable stringTable;

        /// <summary>
        /// 用于设置新的id,和参数
        /// </summary>        
        /// <param name="id"></param> stringID
        /// <param name="args"></param> 相关参数，参数最多可以有三个，比如msg，args为msgStr1，msgStr2，msgStr3
        public void SetNewIdAndChangeText(int id, params object[] args)
        {
            // Arguments are compared element by element with the default equality, so an equal new
            // array still counts as unchanged. A null array and an empty array count as different.
            bool equal = ArraysEqual(_strArgs, args);

            if (_stringID == id && equal)
            {
                return;
            }
            _stringID = id;

            _strArgs = args;

            // If the label hasn't been fetched yet, both setters do nothing, but the new id and
            // args are stored and OnEnable shows them later.
            if (Application.isPlaying)
            {
                SetTextInPlaying();
            }
            else
            {
                SetTextNotInPlaying();
            }

        }

        public void ClearText()
        {
            GetUILabel();
            if (_label != null)
            {
                _label.text = string.Empty;
                _stringID = 0;
                _strArgs = new object[0];
            }
        }

        void Awake()
        {
            // Every instance's Awake clears the shared edit-mode table, so the next edit-mode
            // OnEnable loads it again.
            if (stringTable != null)
            {
                stringTable = null;
            }

            if (_strArgs == null)
            {
                _strArgs = new object[0];
            }
        }

        void OnEnable()
        {
            GetUILabel();
            
            if (Application.isPlaying)
            {

                // The label is filled at once only when the table is already loaded. Otherwise it
                // is filled after the coroutine's wait.
                SysMsgDesignTable table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
                if (table != null)
                {
                    SetTextInPlaying();
                }
                else
                {
                    // Asks the manager to load the "sysmsg" table so that the wait below can end.
                    SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("sysmsg", false);
                    StartCoroutine(WaitDesign());
                }
            }
            else
            {
                // The table is loaded and the text refreshed only while the shared table is still
                // null. Once loaded, later edit-mode enables leave the text as it is.
                if (stringTable == null)
                {
                    string path = "Assets/Game/design/json_pack/sysmsg.asset";
                    stringTable = Resources.LoadAssetAtPath<SysMsgDesignTable>(path);
                    SetTextNotInPlaying();
                }
            }
        }


        void Start()
        {

        }

        void Update()
        {

        }

        private void SetTextNotInPlaying()
        {
            if (_label != null && stringTable != null)
            {

                // Ids of 0 or less mean "no text". ClearText relies on this by setting the id to
                // 0.
                if (_stringID <= 0)
                {
                    _label.text = string.Empty;
                    return;
                }

                SysMsgDesignData data = stringTable.GetDesignDataInEditor(_stringID);
                if (data != null)
                {
                    // string.Format is used only when there are arguments, so table text
                    // containing braces is shown as it is when no args are set.
                    _label.text = (_strArgs != null && _strArgs.Length > 0) ? string.Format(data.text, _strArgs) : data.text;
                }
                else
                {
                    _label.text = string.Empty;
                }
            }
        }

        private void SetTextInPlaying()
        {
            if (_label != null)
            {
                if (_stringID <= 0)
                {
                    _label.text = string.Empty;
                    return;
                }

                SysMsgDesignTable table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
                // If the table is missing, the current text is kept rather than cleared.
                if (table == null)
                {
                    return;
                }

                SysMsgDesignData data = table.GetDesignData(_stringID);
                if (data != null)
                {
                    _label.text = (_strArgs != null && _strArgs.Length > 0) ? string.Format(data.text, _strArgs) : data.text;
                }
                else
                {
                    _label.text = string.Empty;
                }
            }
        }

        //获取label，用于可能的组件丢失或者playing模式设置信息
        private void GetUILabel()
        {
            if (_label == null)
            {
                _label = gameObject.GetComponent<UILabel>();
                if (_label == null)
                {
                    Log.Error("UILabel is null, uilabel string need UILabel.");
                }
            }
        }

        private IEnumerator WaitDesign()
        {
            if (false == Application.isPlaying)
            {
                yield break;
            }

            // Polls once per frame until the manager reports it is ready. The table can still be
            // null afterwards, and then the text is left untouched.
            while (SingletonBase<DesignTableManager>.Instance.Ready == false)
            {
                yield return null;
            }
            SysMsgDesignTable table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
            if (table != null)
            {
                SetTextInPlaying();
            }
        }

        /// <summary>
        /// Returns true for the same reference or two null arrays, and false when only one is null.
        /// Otherwise it compares lengths and then each pair of elements.
        /// </summary>
        private bool ArraysEqual<T>(T[] a1, T[] a2)
        {
            if (ReferenceEquals(a1, a2))
                return true;

            if (a1 == null || a2 == null)
                return false;

            if (a1.Length != a2.Length)
                return false;

            var comparer = System.Collections.Generic.EqualityComparer<T>.Default;
            for (int i = 0; i < a1.Length; ++i)
            {
                if (!comparer.Equals(a1[i], a2[i]))
                    return false;
            }
            return true;
        }

    }
}
