/*
 * Shows up to Buttons.Length choice buttons for a list of options and reports which one the player
 * picked. DataBind decides which option indexes to show, choosing them at random without repeats
 * when there are more options than buttons. It writes each option's dialogue text, looked up by
 * strID in the dialogue design table, onto the buttons in order. A click records the chosen
 * option's index in the original list and its shown text, hides every button and dispatches
 * SELECTED on Event. Init runs lazily, and the design table is fetched again on each enable and
 * each text lookup.
 */
using UnityEngine;

namespace Game.Avg
{
    using System.Collections.Generic;
    using Game.Core.Common;
    using Game.Core.Event;
    using Game.Core.Extension;
    using Game.Core.Form;
    using Game.Form.Row;
    using Game.Form.Table;
    using Game.Avg.Event;

    public sealed class AvgUIOptions : MonoBehaviour
    {
        /// <summary>
        /// Holds three slots by default; every other array in this class is sized from its length
        /// in Init.
        /// </summary>
        public UIButton[] Buttons = new UIButton[3];
        #region Property
        private UISprite[] _btnSprs;
        private UILabel[] _btnLbls;
        /// <summary>
        /// Maps button position to option index: entry i is the index, in the list bound by
        /// DataBind, of the option shown on Buttons[i].
        /// </summary>
        private List<int> _btnDataSource;
        private bool _initDone;

        private DesignTableManager _designTbls;
        private DialogueDesignTable _dialogueTbl;

        public EventDispatcher<AvgUIOptionsEvent> Event = new EventDispatcher<AvgUIOptionsEvent>();
        /// <summary>
        /// Set to -1 by each DataBind until a button is clicked, then holds the index into the list
        /// passed to DataBind.
        /// </summary>
        public int SelectedIndex { get; private set; }
        public string SelectedText { get; private set; }
        #endregion
        #region Mono method
        private void OnEnable()
        {
            if (!_initDone)
                Init();

            InitSingleton();
        }

        private void OnDestroy()
        {
            UnInit();
        }

        public bool Active
        {
            set
            {
                gameObject.SetActive(value);
            }
        }

        public int Depth
        {
            set
            {
                if (!_initDone) Init();

                // Labels sit one layer above their sprites, which use the given base depth.
                for (int i = 0; i < Buttons.Length; ++i)
                {
                    _btnSprs[i].depth = value;
                    _btnLbls[i].depth = value + 1;
                }
            }
        }
        #endregion
        #region Init/UnInit method
        private bool InitSingleton()
        {
            // While the game is shutting down, the table references are left unchanged and false
            // is returned.
            if (GameRuntime.IsShuttingDown)
                return false;

            _designTbls = DesignTableManager.Instance;
            _dialogueTbl = _designTbls.GetDesignTable<DialogueDesignTable>();

            return true;
        }

        private void Init()
        {
            if (_initDone)
                return;

            _initDone = true;

            _btnSprs = new UISprite[Buttons.Length];
            _btnLbls = new UILabel[Buttons.Length];

            for (int i = 0; i < Buttons.Length; ++i)
            {
                _btnSprs[i] = Buttons[i].transform.FindChild("Background").GetComponent<UISprite>();
                _btnLbls[i] = Buttons[i].transform.FindChild("Label").GetComponent<UILabel>();
                // Buttons start hidden and are shown only by DataBind.
                Buttons[i].gameObject.SetActive(false);

                Buttons[i].gameObject.GetAddComponent<UIEventListener>().onClick = OnBtnClick;
            }

            _btnDataSource = new List<int>();
        }

        private void UnInit()
        {
            if (!_initDone)
                return;

            _btnSprs = null;
            _btnLbls = null;

            _btnDataSource.Clear();
            _btnDataSource = null;
            _designTbls = null;
            _dialogueTbl = null;

            _initDone = false;
        }
        #endregion
        #region private method
        private string GetDialogue(int id)
        {
            InitSingleton();
            DialogueDesignData data = _dialogueTbl.GetDesignData(id);

            if (data != null)
                return data.dialogue;

            return null;
        }

        /// <summary>
        /// Reads the public field named by field from the row with this id, through reflection, and
        /// returns it as text. An id of 0 or a missing row gives an empty string.
        /// </summary>
        private string GetDesginDataField(int id, IDesignTableBase tbl, string field)
        {
            string result = string.Empty;

            if (id != 0)
            {
                DesignData data = tbl.GetBaseDesignData(id);

                if (data != null)
                    result = data.GetType().GetField(field).GetValue(data).ToString();
            }

            return result;
        }
        #endregion
        #region public method
        public void DataBind(List<Option> dataSource)
        {
            if (!_initDone)
                Init();

            SelectedIndex = -1;

            _btnDataSource.Clear();

            List<int> OptionIndex = new List<int>();
            for (int i = 0; i < dataSource.Count; ++i)
                OptionIndex.Add(i);

            // Example: five options and three buttons. Each pass takes a random remaining index
            // and removes it, so three distinct indexes end up in random order, such as 4, 0, 2.
            if (OptionIndex.Count > Buttons.Length)
            {
                List<int> lst = new List<int>();
                for (int i = 0; i < Buttons.Length; ++i)
                {
                    int idx = Random.Range(0, OptionIndex.Count);

                    lst.Add(OptionIndex[idx]);
                    OptionIndex.RemoveAt(idx);
                }

                OptionIndex = lst;
            }

            // With no more options than buttons, the indexes stay in order, and buttons past the
            // option count are left as they were.
            _btnDataSource = OptionIndex;

            for (int i = 0; i < _btnDataSource.Count; ++i)
            {
                int idx = _btnDataSource[i];

                // GetDialogue returns null when the strID has no row, and that null is passed to
                // TextHandler unchanged.
                _btnLbls[i].text = TextHandler.CombineTextWithGameData(GetDialogue(dataSource[idx].strID));
                Buttons[i].gameObject.SetActive(true);
            }
        }
        #endregion

        #region button event
        private void OnBtnClick(GameObject go)
        {
            for (int i = 0; i < Buttons.Length; ++i)
            {
                // A click from an object that is none of the buttons leaves SelectedIndex and
                // SelectedText unchanged.
                if (Buttons[i].gameObject == go)
                {
                    SelectedIndex = _btnDataSource[i];
                    SelectedText = _btnLbls[i].text;
                }

                // All buttons are hidden after any click, so a new DataBind is needed to show
                // choices again.
                Buttons[i].gameObject.SetActive(false);
            }

            Event.Dispatch(AvgUIOptionsEvent.SELECTED, new AvgUIOptionsEvent());
        }
        #endregion
    }
}
