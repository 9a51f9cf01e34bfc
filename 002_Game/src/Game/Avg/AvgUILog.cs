/*
 * Keeps an in-scene dialogue history. Each AddLog or AddSeparationLine call fills the next row of
 * a pooled list, and when the pool runs out the first inspector-assigned row is cloned. Reset
 * hides every row so the pool is refilled from the start. The log button opens the detail panel,
 * which lays out the grid and scrolls to the end, and the back button closes it; each change
 * dispatches LOG_OPEN or LOG_CLOSE on Event. Init runs lazily from OnEnable, Depth or the add
 * methods, and UnInit on destroy drops the cached references and the fill position.
 */
using UnityEngine;
using Game.Core.Extension;
using Game.Core.Event;
using Game.Avg.Event;

namespace Game.Avg
{
    using TitanUtil;
    using System.Collections.Generic;

    public sealed class AvgUILog : MonoBehaviour
    {
        public UIButton btnLog;
        public UIButton btnBack;
        public GameObject logDetail;
        #region Property
        /// <summary>
        /// Listeners get LOG_OPEN when the log button opens the panel, and LOG_CLOSE whenever
        /// OnBtnBackClick closes it, including when Reset closes it.
        /// </summary>
        public EventDispatcher<AvgUILogEvent> Event = new EventDispatcher<AvgUILogEvent>();
        /// <summary>
        /// Row pool set in the inspector. Its first element is the template for clones, and clones
        /// appended by the add methods stay in this list for reuse after Reset.
        /// </summary>
        public List<GameObject> logItems = new List<GameObject>();
        private UISprite _btnLogSpr;
        private UILabel _btnLogLbl;
        private UISprite _btnBackSpr;
        private UILabel _btnBackLbl;
        private GameObject _logItemPrefab;
        private UIGrid _logItemGrid;
        private UIScrollView _logItemScrollView;
        /// <summary>
        /// Number of rows filled since the last Reset. Each add increments it and then uses
        /// logItems[_logItemIdx - 1], so it is also the 1-based number of the last filled row.
        /// </summary>
        private int _logItemIdx;
        private bool _initDone;
        #endregion
        #region Mono method
        private void OnEnable()
        {
            if (!_initDone)
                Init();

            // Every enable starts with the detail panel closed and the log button shown.
            LogDetailOpen(false);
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

        /// <summary>
        /// Puts each button's label one layer above its sprite, both above the given base; for
        /// example, a base of 10 gives sprites depth 11 and labels depth 12.
        /// </summary>
        public int Depth
        {
            set
            {
                if (!_initDone) Init();

                // 按鈕
                _btnLogSpr.depth = value + 1;
                _btnLogLbl.depth = value + 2;

                // 返回鈕
                _btnBackSpr.depth = value + 1;
                _btnBackLbl.depth = value + 2;
            }
        }
        #endregion
        #region Init/UnInit method
        private void Init()
        {
            if (_initDone)
                return;

            _initDone = true;

            // 按鈕
            btnLog.gameObject.GetAddComponent<UIEventListener>().onClick = OnBtnLogClick;
            _btnLogSpr = btnLog.transform.FindChild("Background").GetComponent<UISprite>();
            _btnLogLbl = btnLog.transform.FindChild("Label").GetComponent<UILabel>();

            // 返回鈕
            btnBack.gameObject.GetAddComponent<UIEventListener>().onClick = OnBtnBackClick;
            _btnBackSpr = btnBack.transform.FindChild("Background").GetComponent<UISprite>();
            _btnBackLbl = btnBack.transform.FindChild("Label").GetComponent<UILabel>();

            // With no rows assigned, initialization stops here but stays marked done, so
            // _logItemPrefab remains null and both add methods return without doing anything.
            if (logItems.Count == 0)
            {
                TitanUtil.Log.Error("Not set log item");
                return;
            }
            else
            {
                _logItemPrefab = logItems[0];
            }

            // The grid and scroll view are found by walking up from the template row, so the rows
            // must sit under a UIGrid inside a UIScrollView.
            _logItemGrid = NGUITools.FindInParents<UIGrid>(_logItemPrefab.transform);
            _logItemGrid.animateSmoothly = false;
            _logItemScrollView = NGUITools.FindInParents<UIScrollView>(_logItemPrefab.transform);

            // Assigned rows are renamed with 1-based numbers to match the names given to later
            // clones.
            for (int i = 0; i < logItems.Count; ++i)
                InitScrollViewItem(logItems[i], i + 1);

            // Hides all assigned rows so the log starts empty.
            Reset();
        }

        private void UnInit()
        {
            // Only references and the fill position are cleared; logItems keeps every clone it has
            // gathered.
            if (!_initDone)
                return;

            _btnLogSpr = null;
            _btnLogLbl = null;
            _btnBackSpr = null;
            _btnBackLbl = null;
            _logItemPrefab = null;
            _logItemGrid = null;
            _logItemScrollView = null;
            _logItemIdx = 0;

            _initDone = false;
        }
        #endregion
        #region public method
        public void AddLog(string name, string dialogue)
        {
            if (!_initDone)
                Init();

            if (_logItemPrefab == null)
                return;

            // An entry with neither a speaker name nor dialogue is skipped and uses no row.
            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(dialogue))
                return;

            ++_logItemIdx;

            GameObject go = null;
            // Example: with three rows in the pool and all three filled, the index becomes 4, so a
            // new row is cloned under the grid, named avg_log_item0004 and appended. Otherwise an
            // existing hidden row is reused.
            if (logItems.Count < _logItemIdx)
            {
                go = NGUITools.AddChild(_logItemGrid.gameObject, _logItemPrefab);
                go = InitScrollViewItem(go, _logItemIdx);

                logItems.Add(go);
            }
            else
            {
                go = logItems[_logItemIdx - 1];
            }

            NGUITools.SetActive(go, true);

            // These child names must exist on every row; they are looked up on each call rather
            // than cached.
            UILabel nameLbl = go.transform.FindChild("02_labelname01").GetComponent<UILabel>();
            UILabel dialogueLbl = go.transform.FindChild("02_labelstory01").GetComponent<UILabel>();
            UILabel onlyDialogueLbl = go.transform.FindChild("02_labelos01").GetComponent<UILabel>();
            GameObject dialogueLine = go.transform.FindChild("01_spritedecoright").gameObject;

            // Without a name, the dialogue goes into onlyDialogueLbl and nameLbl and dialogueLbl
            // are hidden. The separator sprite is hidden for every text entry.
            bool isOnlyDialogue = string.IsNullOrEmpty(name);
            if (isOnlyDialogue)
            {
                onlyDialogueLbl.text = dialogue;
            }
            else
            {
                nameLbl.text = name;
                dialogueLbl.text = dialogue;
            }

            nameLbl.gameObject.SetActive(!isOnlyDialogue);
            dialogueLbl.gameObject.SetActive(!isOnlyDialogue);
            onlyDialogueLbl.gameObject.SetActive(isOnlyDialogue);

            dialogueLine.SetActive(false);
        }

        /// <summary>
        /// Fills the next row the same way AddLog does, but shows only the separator sprite and
        /// hides all three labels.
        /// </summary>
        public void AddSeparationLine()
        {
            if (!_initDone)
                Init();

            if (_logItemPrefab == null)
                return;

            ++_logItemIdx;

            GameObject go = null;
            if (logItems.Count < _logItemIdx)
            {
                go = NGUITools.AddChild(_logItemGrid.gameObject, _logItemPrefab);
                go = InitScrollViewItem(go, _logItemIdx);

                logItems.Add(go);
            }
            else
            {
                go = logItems[_logItemIdx - 1];
            }

            NGUITools.SetActive(go, true);

            UILabel nameLbl = go.transform.FindChild("02_labelname01").GetComponent<UILabel>();
            UILabel dialogueLbl = go.transform.FindChild("02_labelstory01").GetComponent<UILabel>();
            UILabel onlyDialogueLbl = go.transform.FindChild("02_labelos01").GetComponent<UILabel>();
            GameObject dialogueLine = go.transform.FindChild("01_spritedecoright").gameObject;

            nameLbl.gameObject.SetActive(false);
            dialogueLbl.gameObject.SetActive(false);
            onlyDialogueLbl.gameObject.SetActive(false);
            dialogueLine.SetActive(true);
        }

        public void Reset()
        {
            // Before Init has run there is nothing to hide, so the call does nothing.
            if (!_initDone)
                return;

            for (int i = 0; i < logItems.Count; ++i)
                logItems[i].SetActive(false);

            _logItemIdx = 0;

            // An open panel is closed through the back-button handler, so listeners also receive
            // LOG_CLOSE.
            if (logDetail.gameObject.activeInHierarchy)
                OnBtnBackClick(null);
        }
        #endregion
        #region private method
        private void LogDetailOpen(bool val)
        {
            // The log button is hidden while the panel is shown, so the two never appear together.
            btnLog.gameObject.SetActive(!val);

            logDetail.SetActive(val);

            if (val)
            {
                // Rows activated while the panel was hidden are laid out, and the view returns to
                // its start before any scrolling.
                _logItemGrid.Reposition();
                _logItemScrollView.ResetPosition();

                // Only when the vertical bar is fully visible is it moved to value 1, the end of
                // its range.
                if (_logItemScrollView.verticalScrollBar.alpha == 1.0F)
                    _logItemScrollView.verticalScrollBar.value = 1;
            }
        }

        private GameObject InitScrollViewItem(GameObject go, int idx)
        {
            // Clones take the template's rotation and scale. The index is written with four
            // digits, so 12 becomes avg_log_item0012.
            go.transform.rotation = _logItemPrefab.transform.rotation;
            go.transform.localScale = _logItemPrefab.transform.localScale;
            go.name = string.Format("avg_log_item{0}", idx.ToString("0000"));

            return go;
        }
        #endregion

        #region button event
        private void OnBtnLogClick(GameObject go)
        {
            LogDetailOpen(true);

            Event.Dispatch(AvgUILogEvent.LOG_OPEN, new AvgUILogEvent());
        }

        private void OnBtnBackClick(GameObject go)
        {
            LogDetailOpen(false);

            Event.Dispatch(AvgUILogEvent.LOG_CLOSE, new AvgUILogEvent());
        }
        #endregion
    }
}
