/*
 * Shows a queue of short change notices (level, rank, item or attribute changes) on one panel,
 * which opens with a tween, closes itself after 1.7 seconds of real time or on a tap, and then
 * moves on to the next notice. ShowPanel picks one of two views from the notice's flags.
 * ItemAttrLvGameObject lays out pooled item or attribute icons with an optional level line, while
 * LvGameObject shows only a level or rank line. ClosePanel plays the open tween backwards, and its
 * finish callback waits briefly before CheckDataAndDoNext re-shows the same notice, dequeues
 * another or hides the panel. OnPanelAwake must run before ShowPanel, because it builds the queue,
 * the tween and both views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Core.Util;
using Game.Education;
using Game.Gui.Component;
using Game.Play.CommonInfo;
using UnityEngine;

namespace Game.Gui.Panel
{
    public class PanelChangeNotice : PanelBase
    {
        /// <summary>
        /// Type of the callback that each notice carries; the panel runs it once, when the panel is
        /// disabled.
        /// </summary>
        public delegate void onFinish();
        [SerializeField]
        private ItemAttrLvGameObject _itemAttrLvGo;
        [SerializeField]
        private LvGameObject _onlyLvGo;
        /// <summary>
        /// Notice now on screen. CheckDataAndDoNext sets it to null when a notice is done, so
        /// ShowPanel can tell a new notice from a repeat of the current one.
        /// </summary>
        private ChangeNoticeData _curData;
        /// <summary>
        /// Notices that arrive while another is on screen; they are shown first in, first out.
        /// </summary>
        private Queue<ChangeNoticeData> _dataQueue;
        /// <summary>
        /// Real-time timestamp of the latest ShowPanel; OnPanelUpdate closes the panel 1.7 seconds
        /// after it.
        /// </summary>
        private float _openTime;
        /// <summary>
        /// True from ClosePanel until the next ShowPanel. It keeps OnPanelUpdate from calling
        /// ClosePanel again on every frame, and it is copied into the tap listener's lock.
        /// </summary>
        private bool _closing;

        /// <summary>
        /// Held apart from _curData so OnPanelDisable can still run it after _curData has been
        /// cleared.
        /// </summary>
        private onFinish _onFinished;
        private UIPlayTween _playTween;


        public PanelChangeNotice()
        {
        }

        /// <summary>
        /// While the panel is active and showing a different notice, the new one is only queued and
        /// the call returns. Otherwise the notice is shown at once, with its timer, lock and tween
        /// restarted.
        /// </summary>
        public void ShowPanel(ChangeNoticeData data)
        {
            // A call with the current notice itself passes this check; CheckDataAndDoNext relies
            // on that to show the same notice again.
            if (IsActive && _curData != null && _curData != data)
            {
                _dataQueue.Enqueue(data);
                return;
            }

            _curData = data;
            _onFinished = _curData.onFinished;
            if (IsActive == false)
            {
                SetActive(true);
            }
            // Reopening clears the closing state, unlocks taps and resets the timer, so each
            // notice gets a full 1.7 seconds.
            _closing = false;
            UJUIEventListener.Get(gameObject).isLock = _closing;
            _openTime = UnityEngine.Time.realtimeSinceStartup;

            // View choice, traced: LevelChange|ItemChange goes to the combined view with a level
            // line, and RankChange alone goes to the level-only view. ItemChange or AttrChange
            // without a level or rank flag goes to the combined view with no level line. The
            // unused view is hidden in every case.
            if ((BitwiseFlagHelper.HasFlag((int) data.NoticeType, (int) NoticeType.LevelChange))
                || (BitwiseFlagHelper.HasFlag((int) data.NoticeType, (int) NoticeType.RankChange)))
            {
                if ((BitwiseFlagHelper.HasFlag((int) data.NoticeType, (int) NoticeType.ItemChange))
                    || (BitwiseFlagHelper.HasFlag((int) data.NoticeType, (int) NoticeType.AttrChange)))
                {
                    _onlyLvGo.SetActive(false);
                    _itemAttrLvGo.DoShow(data);
                }
                else
                {
                    _itemAttrLvGo.SetActive(false);
                    _onlyLvGo.DoShow(data);
                }
            }
            else
            {
                _onlyLvGo.SetActive(false);
                _itemAttrLvGo.DoShow(data);
            }

            // resetOnPlay is set in OnPanelAwake, so a re-shown notice animates in again from the
            // tween's start values.
            _playTween.Play(true);
        }

        /// <summary>
        /// Closing reuses the open tween group played backwards. _closing is set first so that the
        /// auto-close in OnPanelUpdate stops firing during the reverse tween.
        /// </summary>
        public void ClosePanel()
        {
            _closing = true;
            _playTween.tweenGroup = (int) PanelPlayTweenGroup.OpenTween;

            // The last argument makes the callback one-shot: it is removed after firing, so
            // repeated closes do not stack callbacks.
            EventDelegate.Add(_playTween.onFinished, () =>
            {
                // The next notice is started a short moment after the reverse tween ends, so it is
                // not started from inside the tween's own finish callback. The moment is real time,
                // as the 1.7 second limit is, so it also passes while the game time scale is paused.
                StartCoroutine(DoNextAfter(0.1f));
            }, true);

            _playTween.Play(false);
        }

        /// <summary>
        /// Creates the queue, the tap listener, the tween and the two views; ShowPanel depends on
        /// all of them.
        /// </summary>
        protected override void OnPanelAwake()
        {
            _dataQueue = new Queue<ChangeNoticeData>();
            _openTime = UnityEngine.Time.realtimeSinceStartup;

            UJUIEventListener.Get(gameObject).onClick = ClickClose;
            // The tap listener starts locked. OnPanelEnable, ShowPanel and ClickClose later set its
            // lock from _closing.
            UJUIEventListener.Get(gameObject).nowState = UJUIEventListener.state.Lock;
            _playTween = gameObject.GetAddComponent<UIPlayTween>();
            _playTween.trigger = AnimationOrTween.Trigger.OnActivate;
            _playTween.playDirection = AnimationOrTween.Direction.Forward;
            _playTween.resetOnPlay = true;
            _playTween.includeChildren = true;
            _playTween.tweenGroup = (int) PanelPlayTweenGroup.OpenTween;

            // Both views keep a reference to this panel so they can close it when a notice cannot
            // be laid out.
            _itemAttrLvGo.Init(this);
            _onlyLvGo.Init(this);
        }

        protected override void OnPanelStart()
        {
        }
        
        /// <summary>
        /// Auto-close, for example: a notice opened at 10.0 s of real time closes on the first
        /// frame at or after 11.7 s.
        /// </summary>
        protected override void OnPanelUpdate()
        {
            if (!_closing)
            {
                if ((UnityEngine.Time.realtimeSinceStartup - _openTime) >= 1.7f)
                {
                    ClosePanel();
                }
            }
        }
        /// <summary>
        /// After a close the tap listener stays locked until ShowPanel clears _closing and unlocks
        /// it. Every icon and title is hidden here so that DoShow starts from a blank layout.
        /// </summary>
        protected override void OnPanelEnable()
        {
            UJUIEventListener.Get(gameObject).isLock = _closing;
            _itemAttrLvGo.EnableToDo();
            _onlyLvGo.EnableToDo();
        }
        /// <summary>
        /// The callback is cleared after it runs, so a later disable does not repeat it. ShowPanel
        /// overwrites _onFinished for each notice while the panel stays active, so only the
        /// callback of the notice shown last reaches this point.
        /// </summary>
        protected override void OnPanelDisable()
        {
            if (_onFinished != null)
            {
                _onFinished.Invoke();
                _onFinished = null;
            }
            _openTime = 0;
        }
        protected override void OnPanelDestroy()
        {
            
        }

        /// <summary>
        /// Locking right after ClosePanel keeps further taps from starting the close again while
        /// the reverse tween plays.
        /// </summary>
        private void ClickClose(UnityEngine.GameObject go)
        {
            ClosePanel();
            UJUIEventListener.Get(gameObject).isLock = _closing;
        }

        /// <summary>
        /// Checks real time once per frame until the given seconds have passed, so at least one
        /// frame always passes; 0.1 s at 60 fps is about six frames.
        /// </summary>
        private IEnumerator DoNextAfter(float seconds)
        {
            float start = UnityEngine.Time.realtimeSinceStartup;
            while (UnityEngine.Time.realtimeSinceStartup - start < seconds)
            {
                yield return null;
            }
            CheckDataAndDoNext();
        }

        /// <summary>
        /// Order of choice: the same notice again while its DataCount stays above zero, otherwise
        /// the oldest queued notice, otherwise the panel is hidden, which triggers OnPanelDisable
        /// and the finish callback.
        /// </summary>
        private void CheckDataAndDoNext()
        {
            if (_curData != null && _curData.DataCount > 0)
            {
                ShowPanel(_curData);
            }
            else
            {
                // Cleared first so that ShowPanel does not take the dequeued notice for a second
                // one and push it back onto the queue.
                _curData = null;
                if (_dataQueue.Count > 0)
                {
                    ShowPanel(_dataQueue.Dequeue());
                }
                else
                {
                    SetActive(false);
                }
            }
        }

    }

    #region  --- ItemAttrLvGameObject ---
    /// <summary>
    /// Combined view: places one to three pooled item or attribute icons on fixed anchors over a
    /// tall or short background. The tall background is used only when a level line is shown.
    /// </summary>
    [Serializable]
    internal class ItemAttrLvGameObject
    {
        /// <summary>
        /// Background heights without and with the level line. SetIconPositionAndActive compares
        /// the current height with MaxHeight to choose the icon offset.
        /// </summary>
        private const int MinHeight = 362;
        private const int MaxHeight = 440;
        /// <summary>
        /// Upward local offset for icons in the short layout.
        /// </summary>
        private const float ItemAddHeight = 40f;

        [SerializeField]
        private UnityEngine.GameObject _mainGo;
        [SerializeField]
        private UnityEngine.GameObject _itemWordTittle;
        [SerializeField]
        private UnityEngine.GameObject _attrWordTittle;
        [SerializeField]
        private UnityEngine.GameObject _levelWordTittle;
        [SerializeField]
        private UnityEngine.GameObject _lvWordGo;
        [SerializeField]
        private UILabel _lvWordText;
        [SerializeField]
        private UISprite _bgSprite;
        [SerializeField]
        private UIItemChangeIcon _orignalItemChangeIcon;
        [SerializeField]
        private EduUIProperty _orignalAttrIcon;

        [SerializeField]
        private UnityEngine.Transform _oneIconMiddlePos;
        [SerializeField]
        private UnityEngine.Transform _twoIconLeftPos;
        [SerializeField]
        private UnityEngine.Transform _twoIconRightPos;
        [SerializeField]
        private UnityEngine.Transform _threeIconLeftPos;
        [SerializeField]
        private UnityEngine.Transform _threeIconRightPos;

        /// <summary>
        /// Objects moved between two stored positions whenever the background height changes.
        /// </summary>
        [SerializeField]
        private AdjustGameObject[] _adjustGos;

        private PanelChangeNotice _parent;
        private List<UIItemChangeIcon> _itemChangeIconList;
        private List<EduUIProperty> _attrIconList;
        /// <summary>
        /// Keys are shown icon counts, and each value lists the anchor for every icon in order.
        /// </summary>
        private Dictionary<int, List<UnityEngine.Transform>> _showCountToPosDic;

        private UILabelString _lvLabelString;

        public ItemAttrLvGameObject()
        {
        }

        public void SetActive(bool active)
        {
            _mainGo.SetActive(active);
        }

        public void Init(PanelChangeNotice panel)
        {
            _parent = panel;
            // Three icons reuse the one-icon middle anchor between the left and right anchors.
            // Counts other than 1, 2 or 3 have no entry.
            _showCountToPosDic = new Dictionary<int, List<UnityEngine.Transform>>()
            {
                {1, new List<UnityEngine.Transform>()
                    {
                        _oneIconMiddlePos,
                    }
                },
                {2, new List<UnityEngine.Transform>()
                    {
                        _twoIconLeftPos,
                        _twoIconRightPos,
                    }
                },
                {3, new List<UnityEngine.Transform>()
                    {
                        _threeIconLeftPos,
                        _oneIconMiddlePos,
                        _threeIconRightPos,
                    }
                },
            };
            
            // Each pool starts with the scene's original icon. CreateIcon adds clones when more
            // are needed; clones are never removed, only hidden.
            _itemChangeIconList = new List<UIItemChangeIcon>();
            _itemChangeIconList.Add(_orignalItemChangeIcon);
            _attrIconList = new List<EduUIProperty>();
            _attrIconList.Add(_orignalAttrIcon);
            _lvLabelString = _lvWordText.gameObject.GetAddComponent<UILabelString>();
        }

        /// <summary>
        /// The loops cover the pooled clones too, since the pools only ever grow.
        /// </summary>
        public void EnableToDo()
        {
            for (int i = 0; i < _itemChangeIconList.Count; i++)
            {
                _itemChangeIconList[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < _attrIconList.Count; i++)
            {
                _attrIconList[i].gameObject.SetActive(false);
            }
            _attrWordTittle.SetActive(false);
            _itemWordTittle.SetActive(false);
            _levelWordTittle.SetActive(false);
            _lvWordGo.SetActive(false);
        }
        /// <summary>
        /// The background height is set before icons are placed, because SetIconPositionAndActive
        /// reads _bgSprite.height.
        /// </summary>
        public void DoShow(ChangeNoticeData data)
        {
            SetActive(true);
            // A queued notice is shown while the panel stays active, so the layout of the one
            // before it is cleared here as OnPanelEnable clears it.
            EnableToDo();
            var changeValueList = data.GetChangeValueList();
            bool isHeight = false;

            // Only the level flag (LevelChange) enlarges this view. The rank flag alone never
            // reaches here with a level line.
            if (BitwiseFlagHelper.HasFlag((int)data.NoticeType, (int)NoticeType.LevelChange))
            {
                _levelWordTittle.SetActive(true);
                _lvWordGo.SetActive(true);
                _lvLabelString.SetNewIdAndChangeText(42, new object[] {data.GetLv()});
                _bgSprite.height = MaxHeight;
                for (int i = 0; i < _adjustGos.Length; i++)
                {
                    _adjustGos[i].SetToMaxHeightPos();
                }
                isHeight = true;
            }
            // Without the level flag, the short layout is used and the level line is hidden.
            if (!isHeight)
            {
                for (int i = 0; i < _adjustGos.Length; i++)
                {
                    _adjustGos[i].SetToMinHeightPos();
                }
                _bgSprite.height = MinHeight;
                _lvWordGo.SetActive(false);
            }

            // Item changes win when both the item and attribute flags are set. Each branch hides
            // the other pool at its end.
            if (BitwiseFlagHelper.HasFlag((int) data.NoticeType, (int) NoticeType.ItemChange))
            {
                // The item title shows only while the level title is not showing; with
                // LevelChange|ItemChange, only the level title is visible.
                _itemWordTittle.SetActive(!_levelWordTittle.activeInHierarchy);
                _orignalItemChangeIcon.gameObject.SetActive(true);
                if (_itemChangeIconList.Count < changeValueList.Count)
                {
                    // Example: with a pool of one icon and three changes, two clones are made and
                    // the pool holds three.
                    CreateIcon<UIItemChangeIcon>(_itemChangeIconList, _orignalItemChangeIcon.gameObject, changeValueList.Count);
                }
                // A change count of 0 or more than 3 has no anchors, so the notice is closed and
                // nothing more is set up.
                if (SetIconPositionAndActive<UIItemChangeIcon>(_itemChangeIconList, changeValueList.Count) == false)
                {
                    _parent.ClosePanel();
                    return;
                }

                // Icons past the change count are hidden, so a shorter notice does not show
                // leftovers from a longer one.
                for (int i = 0; i < _itemChangeIconList.Count; i++)
                {
                    var icon = _itemChangeIconList[i];
                    if (i < changeValueList.Count)
                    {
                        icon.gameObject.SetActive(true);
                        icon.SetItemIdAndChangeValue(changeValueList[i].Id, changeValueList[i].Value);
                        continue;
                    }
                    icon.gameObject.SetActive(false);
                }

                for (int i = 0; i < _attrIconList.Count; i++)
                {
                    _attrIconList[i].gameObject.SetActive(false);
                }
            }
            else if (BitwiseFlagHelper.HasFlag((int) data.NoticeType, (int) NoticeType.AttrChange))
            {
                _attrWordTittle.SetActive(!_levelWordTittle.activeInHierarchy);
                _orignalAttrIcon.gameObject.SetActive(true);
                if (_attrIconList.Count < changeValueList.Count)
                {
                    CreateIcon<EduUIProperty>(_attrIconList, _orignalAttrIcon.gameObject, changeValueList.Count);
                }
                if (SetIconPositionAndActive<EduUIProperty>(_attrIconList, changeValueList.Count) == false)
                {
                    _parent.ClosePanel();
                    return;
                }

                for (int i = 0; i < _attrIconList.Count; i++)
                {
                    var icon = _attrIconList[i];
                    if (i < changeValueList.Count)
                    {
                        icon.gameObject.SetActive(true);
                        icon.Show(changeValueList[i].Id, changeValueList[i].Value);
                        continue;
                    }
                    icon.gameObject.SetActive(false);
                }


                for (int i = 0; i < _itemChangeIconList.Count; i++)
                {
                    _itemChangeIconList[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Returns false without touching any icon when showCount has no anchors. Otherwise the
        /// first showCount icons are reparented to their anchors and shown, and the rest are
        /// hidden. Both callers pass a List&lt;T&gt;, which the cast relies on.
        /// </summary>
        private bool SetIconPositionAndActive<T>(IList list, int showCount) where T : UnityEngine.Component
        {
            var targetList = list as List<T>;
            List<UnityEngine.Transform> posList = null;
            _showCountToPosDic.TryGetValue(showCount, out posList);
            if (posList == null)
            {
                return false;
            }

            for (int i = 0; i < targetList.Count; i++)
            {
                T icon = targetList[i];
                if (i < posList.Count)
                {
                    icon.transform.parent = posList[i];
                    // Example: at height 440 an icon sits on its anchor at (0,0,0); at 362 it sits
                    // at (0,40,0).
                    icon.transform.localPosition = (_bgSprite.height == MaxHeight) ? 
                        UnityEngine.Vector3.zero : new UnityEngine.Vector3(0, ItemAddHeight, 0);
                    icon.transform.localRotation = UnityEngine.Quaternion.identity;
                    icon.transform.localScale = UnityEngine.Vector3.one;
                    icon.gameObject.SetActive(true);
                    continue;
                }
                icon.gameObject.SetActive(false);
            }
            return true;
        }

        /// <summary>
        /// Tops the pool up with clones of source until it holds maxCount icons, and does nothing
        /// when it is already that large. Clones are created without a parent and are placed later
        /// by SetIconPositionAndActive.
        /// </summary>
        private void CreateIcon<T>(IList iconList, UnityEngine.GameObject source, int maxCount) where T : UnityEngine.Component
        {
            int createCount = maxCount - iconList.Count;
            if (createCount <= 0)
            {
                return;
            }
            for (int i = 0; i < createCount; i++)
            {
                var go = UnityEngine.Object.Instantiate(source) as UnityEngine.GameObject;
                T icon = go.GetComponent<T>();
                iconList.Add(icon);
            }
        }
    }
    #endregion

    #region --- LvGameObject ---
    /// <summary>
    /// Level-only view: one label that shows either the new level or the rank.
    /// </summary>
    [Serializable]
    internal class LvGameObject
    {
        [SerializeField]
        private UnityEngine.GameObject _mainGo;
        [SerializeField]
        private UILabel _lvWordText;

        private UILabelString _lvLabelString;
        private PanelChangeNotice _parent;

        public LvGameObject()
        {
        }

        public void SetActive(bool active)
        {
            _mainGo.SetActive(active);
        }

        public void Init(PanelChangeNotice panel)
        {
            _parent = panel;
            _lvLabelString = _lvWordText.gameObject.GetAddComponent<UILabelString>();
        }

        public void EnableToDo()
        {
        }
        /// <summary>
        /// Level wins when both the level and rank flags are set. From ShowPanel, this view is
        /// reached only with one of them set.
        /// </summary>
        public void DoShow(ChangeNoticeData data)
        {
            SetActive(true);
            if (BitwiseFlagHelper.HasFlag((int)data.NoticeType, (int)NoticeType.LevelChange))
            {
                _lvLabelString.SetNewIdAndChangeText(42, new object[] { data.GetLv() });
            }
            else if (BitwiseFlagHelper.HasFlag((int)data.NoticeType, (int)NoticeType.RankChange))
            {
                // Name of the RankDefine member whose value equals GetLv(); Enum.GetName gives
                // null when no member has that value.
                string tittle = Enum.GetName(typeof (RankDefine), data.GetLv());
                _lvLabelString.SetNewIdAndChangeText(45, new object[] { tittle });
            }
            else
            {
                // With neither flag set there is nothing to show, so the panel closes.
                _parent.ClosePanel();
            }
        }
    }
    #endregion

    #region --- AdjustGameObj ---
    /// <summary>
    /// An object with two inspector-set local positions, one for each background height.
    /// </summary>
    [Serializable]
    internal class AdjustGameObject
    {
        [SerializeField]
        private UnityEngine.GameObject _go;
        [SerializeField]
        private UnityEngine.Vector3 _minHeightPos;
        [SerializeField]
        private UnityEngine.Vector3 _maxHeightPos;
        
        public AdjustGameObject()
        {
        }

        /// <summary>
        /// If the object has a TweenPosition, its from and to keep their x and z but take the new
        /// y, so the open tween runs at the new height. For example, from (0,-50,0) with a minimum
        /// y of 20 becomes (0,20,0).
        /// </summary>
        public void SetToMinHeightPos()
        {
            _go.transform.localPosition = _minHeightPos;

            TweenPosition tweenPos = _go.GetComponent<TweenPosition>();
            if (tweenPos != null)
            {
                tweenPos.from = new UnityEngine.Vector3(tweenPos.from.x, _minHeightPos.y, tweenPos.from.z);
                tweenPos.to = new UnityEngine.Vector3(tweenPos.to.x, _minHeightPos.y, tweenPos.to.z);
            }
        }

        /// <summary>
        /// Same as SetToMinHeightPos, using the max-height position.
        /// </summary>
        public void SetToMaxHeightPos()
        {
            _go.transform.localPosition = _maxHeightPos;

            TweenPosition tweenPos = _go.GetComponent<TweenPosition>();
            if (tweenPos != null)
            {
                tweenPos.from = new UnityEngine.Vector3(tweenPos.from.x, _maxHeightPos.y, tweenPos.from.z);
                tweenPos.to = new UnityEngine.Vector3(tweenPos.to.x, _maxHeightPos.y, tweenPos.to.z);
            }
        }
    }
    #endregion


}
