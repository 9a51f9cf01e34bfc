/*
 * Drives a dropdown list built from NGUI widgets. Pressing the popup button shows or hides the bg
 * panel with its tweens, and clicking an item copies that item's text into the button label and
 * reports it through OnSelecCallBack. Awake collects a label and a click listener for each item
 * into lists kept parallel to _items. Start then sets the bg height, places the items and selects
 * the first one. SetItems rewrites the item texts at runtime, cloning the first item when more
 * rows are needed, and reruns Start so layout and selection follow the new content.
 */
using System;
using System.Collections.Generic;
using Game.Core.Extension;
using UnityEngine;
using Log = TitanUtil.Log;

namespace Game.Gui.Component
{
  public class VrUIPopupList : MonoBehaviour
  {
    /// <summary>
    /// Receives the chosen text and the listener's position in _listeners, which follows the order
    /// of _items.
    /// </summary>
    public delegate void OnSelectChange(string text, int idx);

    /// <summary>
    /// Tween group id shared by the bg tweeners and the UIPlayTween, so that only those tweens play
    /// when the list opens or closes.
    /// </summary>
    private const int TweenGroup = 101;

    [SerializeField] private UIButton _popupBtn;
    [SerializeField] private UISprite _bg;
    [SerializeField] private float _cellHeight = 200;
    [SerializeField] private Vector2 _padding = new Vector2(4, 4);
    [SerializeField] private List<GameObject> _items;
    /// <summary>
    /// _labels and _listeners hold one entry per item at the same index as _items; Awake fills them
    /// item by item, and SetItems appends to all three together to keep that match.
    /// </summary>
    private List<UILabel> _labels;
    private List<UIEventListener> _listeners;
    private UILabel _popupBtnLabel;
    private UIPlayTween _playTween;
    private string _selectText;

    public OnSelectChange OnSelecCallBack;

    public string SelectText
    {
      get { return _selectText; }
      set
      {
        if (_selectText != value)
          _selectText = value;
      }
    }

    /// <summary>
    /// Closes an open list first, then fills existing rows in order, hides rows beyond texts.Count,
    /// and clones extra rows under the first item's parent; for example 5 rows and 3 texts leaves
    /// rows 3 and 4 hidden, while 5 rows and 7 texts adds two clones.
    /// </summary>
    public void SetItems(List<string> texts)
    {
      // 원래 닫아야 하는데 닫히 있는게 존재하면
      if (_bg.gameObject.activeInHierarchy)
      {
        // The one-shot onFinished handler hides bg only after the tween ends, so the closing
        // animation stays visible.
        EventDelegate.Add(_playTween.onFinished, () => { _bg.gameObject.SetActive(false); }, true);
        _playTween.Play(false);        
      }


      for (int i = 0; i < _items.Count; ++i)
      {
        if (i < texts.Count)
        {
          _items[i].SetActive(true);
          _labels[i].text = texts[i];
          // The listener parameter holds the text that ClickSelect later reads as the selection.
          _listeners[i].parameter = _labels[i].text;
        }
        else
        {
          _items[i].SetActive(false);
        }
      }
      if (_items.Count < texts.Count)
      {
        for (int j = _items.Count; j < texts.Count; ++j)
        {
          GameObject newItem = NGUITools.AddChild(_items[0].transform.parent.gameObject, _items[0]);
          _items.Add(newItem);
          UILabel label = GetItemLabel(newItem.transform);
          label.text = texts[j];
          newItem.GetAddComponent<BoxCollider>();
          UIEventListener listener = UIEventListener.Get(_items[j]);
          listener.onClick = ClickSelect;
          listener.parameter = label != null ? label.text : string.Empty;
          _labels.Add(label);
          _listeners.Add(listener);
        }
      }
      // Rerunning Start recomputes the bg height and item positions for the new set of active rows
      // and resets the selection to the first label.
      Start();
    }

    private void Awake()
    {
      if (_popupBtn == null)
        Log.Warn("This Popuplist not has popup button.");
      UIEventListener.Get(_popupBtn.gameObject).onPress = ClickButton;
      _popupBtnLabel = _popupBtn.gameObject.GetComponentInChildren<UILabel>();
      if (_bg == null)
        Log.Warn("This Popuplist not has bg.");
      // bg is moved under the button's parent so both share the same transform space.
      if (_bg.transform.parent != _popupBtn.transform.parent)
        _bg.transform.parent = _popupBtn.transform.parent;

      if (_items == null)
        Log.Warn("This Popuplist not have items.");

      _labels = new List<UILabel>();
      _listeners = new List<UIEventListener>();
      for (int i = 0; i < _items.Count; ++i)
      {
        UILabel label = GetItemLabel(_items[i].transform);
        _items[i].GetAddComponent<BoxCollider>();
        UIEventListener listener = UIEventListener.Get(_items[i]);
        listener.onClick = ClickSelect;
        listener.parameter = label != null ? label.text : string.Empty;
        _labels.Add(label);
        _listeners.Add(listener);
      }

      // Every tweener on bg gets the shared group, so the UIPlayTween added below drives them.
      var tw = _bg.GetComponents<UITweener>();
      foreach (UITweener tweener in tw)
        tweener.tweenGroup = TweenGroup;
      _playTween = _bg.gameObject.GetAddComponent<UIPlayTween>();
      _playTween.tweenGroup = TweenGroup;
      _playTween.playDirection = AnimationOrTween.Direction.Toggle;
    }

    private void Start()
    {
      SetBgHeightAndPos();
      SetItemPosition();

      if (_items.Count > 0)
      {
        SelectText = _labels[0].text;
        _popupBtnLabel.text = SelectText;
      }
      else
      {
        SelectText = string.Empty;
        _popupBtnLabel.text = SelectText;
      }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Each time the component is enabled, the list starts closed.
    /// </summary>
    private void OnEnable()
    {
      _bg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Depth-first search that checks the item itself first, then each child and that child's
    /// descendants in order, and returns the first UILabel found or null.
    /// </summary>
    private UILabel GetItemLabel(Transform parent)
    {
      UILabel label = parent.GetComponent<UILabel>();
      if (label == null)
      {
        for (int i = 0; i < parent.childCount; ++i)
        {
          Transform child = parent.GetChild(i);
          label = child.GetComponent<UILabel>();
          if (label == null && child.childCount > 0)
            label = GetItemLabel(child);
          if (label != null)
            return label;
        }
      }
      return label;
    }

    private void SetBgHeightAndPos()
    {
      int bgHeight = 0;
      int activeChildCount = 0;
      for (int i = 0; i < _items.Count; ++i)
      {
        if (_items[i].gameObject.activeSelf)
        {
          ++activeChildCount;
        }
      }
      // Height is the rows plus the gaps between them: three active rows with _cellHeight 200 and
      // padding y 4 give 200*3 + 4*2 = 608; the casts drop any fractional part.
      bgHeight = (int) _cellHeight*activeChildCount + (int) _padding.y*(activeChildCount - 1);
      if (_bg.height != bgHeight)
      {
        _bg.height = bgHeight;
        TweenPosition tp = _bg.GetComponent<TweenPosition>();
        if (tp != null)
        {
          tp.to = new Vector3(tp.from.x, tp.from.y, tp.from.z);
        }
      }
    }

    /// <summary>
    /// Stacks active rows downward from -padding.y, each one cell plus padding below the last; with
    /// 200 and 4 the rows sit at -4, -208 and -412, and inactive rows keep their old position.
    /// </summary>
    private void SetItemPosition()
    {
      float posY = -_padding.y;
      for (int i = 0; i < _items.Count; ++i)
      {
        if (_items[i].gameObject.activeSelf)
        {
          float z = _items[i].transform.localPosition.z;
          _items[i].transform.localPosition = new Vector3(0, posY, z);
          posY -= _cellHeight + _padding.y;
        }
      }
    }

    private void ClickSelect(GameObject go)
    {
      UIEventListener listener = go.GetComponent<UIEventListener>();

      // The text comes from the listener parameter set in Awake or SetItems, not from the label
      // itself.
      SelectText = listener.parameter as string;
      _popupBtnLabel.text = SelectText;

      EventDelegate.Add(_playTween.onFinished, () => { _bg.gameObject.SetActive(false); }, true);
      _playTween.Play(false);

      if (OnSelecCallBack != null)
        OnSelecCallBack(SelectText, _listeners.IndexOf(listener));
    }

    /// <summary>
    /// Acts only on press-down, so the release is ignored. An open bg is closed through the tween
    /// and hidden when it ends, and a closed one is activated before its tween plays.
    /// </summary>
    private void ClickButton(GameObject go, bool isPress)
    {
      if (!isPress)
        return;

      bool isActive = _bg.gameObject.activeInHierarchy;
      if (isActive)
      {
        EventDelegate.Add(_playTween.onFinished, () => { _bg.gameObject.SetActive(false); }, true);
        _playTween.Play(false);
      }
      else
      {
        _bg.gameObject.SetActive(true);
        _playTween.Play(true);
      }
    }
  }
}
