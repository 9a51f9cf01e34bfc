/*
 * Shows dated commercial and update notices one page at a time. SetDesignTable keeps the in-date
 * entries, collects their order values into _order, sorts them ascending and shows page 1; each
 * page renders every entry whose order matches. The page buttons only move _curPage within 1 to
 * _maxPage and dispatch the new page number, while ShowCurPage renders a page. OnPanelDisable
 * empties _order and OnPanelEnable resets paging, so SetDesignTable must run again after each
 * enable. CommercialUI handles the picture and text block, and it moves the text into the
 * picture's place when an entry has no picture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Event;
using Game.Core.Gui.Panel;
using Game.Core.Gui.Component;
using Game.Form.Table;
using Game.Form.Row;
using Game.Core.Extension;
using Game.Core.Asset;
using Game.Core.Common;
using Game.Core.Scene;

namespace Game.Gui.Panel
{
  public class PanelCommercial : PanelBase
  {
    /// <summary>
    /// Values of an entry's type column; each one picks a header text in SetUpdateTitle.
    /// </summary>
    public enum CommercialType
    {
      commonUpdate = 1,
      activeUpdate = 2
    }

    public EventDispatcher<PanelCommercialEvent> Event { get; private set; }

    [SerializeField] private UILabel _updateType;
    [SerializeField] private UILabel _typeTitle;
    [SerializeField] private UIButton _backBtn;
    [SerializeField] private UIButton _prePageBtn;
    [SerializeField] private UIButton _nextPageBtn;
    [SerializeField] private UIPanel _panel;
    [SerializeField] private UICustomScrollView _scrollView;
    [SerializeField] private CommercialUI _comUITable;

    /// <summary>
    /// Order values of in-date entries, one page each, sorted ascending; the list is serialized, so
    /// it can start out with values set in the inspector.
    /// </summary>
    [SerializeField] private List<int> _order;
    private int _curPage;
    private int _maxPage;
    /// <summary>
    /// Ids of candidate entries in _comTable.
    /// </summary>
    private int[] _idx;
    private CommercialDesignTable _comTable;
    private SysMsgDesignTable _sysMsgTable;

    /// <summary>
    /// Scroll panel position and clip offset saved in Start; each page restores them to undo any
    /// scrolling.
    /// </summary>
    private Vector3 _panelPos;
    private Vector2 _panelOffset;
    
    public PanelCommercial()
    {
    }

    public void SetDesignTable(CommercialDesignTable comTable, SysMsgDesignTable sysMsgTable, int[] id)
    {
      _comTable = comTable;
      _sysMsgTable = sysMsgTable;
      _idx = id;

      CheckTime();
      // The ascending sort puts the smallest order value on page 1.
      _order.Sort((int x, int y) => { return x.CompareTo(y); });

      // One page per in-date entry.
      _maxPage = _order.Count;
      SetPageInfo(0, 1);
    }

    public int GetCurPage()
    {
      return _curPage;
    }

    public void ShowCurPage(int page)
    {
      // page is 1-based; a page outside 1 to _order.Count renders nothing.
      for(int i = 0; i < _order.Count; i++)
      {
        if(page - 1 == i)
        {
          SetPageInfo(i, page);
        }
      }
    }

    protected override void OnPanelAwake()
    {
      Event = new EventDispatcher<PanelCommercialEvent>();

      if(_prePageBtn != null) {
        UJUIEventListener.Get(_prePageBtn.gameObject).onClick = ChangePageBtn;
      }

      if(_nextPageBtn != null) {
        UJUIEventListener.Get(_nextPageBtn.gameObject).onClick = ChangePageBtn;
      }

      _backBtn.gameObject.GetAddComponent<UJUIEventListener>().onClick = OnClickBackBtn;
    }

    protected override void OnPanelStart()
    {
      // Saved before any scrolling so SetPageInfo can restore the starting view.
      _panelOffset = _panel.clipOffset;
      _panelPos = _panel.transform.localPosition;
      _comUITable.Init();
      // StartAlign reads _order[0], so _order must hold at least one entry when Start runs.
      StartAlign();
    }

    protected override void OnPanelUpdate()
    {
    }

    protected override void OnPanelEnable()
    {
      _curPage = 1;
      _maxPage = 1;
      _prePageBtn.gameObject.SetActive(false);
      _nextPageBtn.gameObject.SetActive(false);
    }

    protected override void OnPanelDisable()
    {
      _order.Clear();
    }

    protected override void OnPanelDestroy()
    {
      Event = null;
    }

    private void ChangePageBtn(GameObject go)
    {
      if(go == _prePageBtn.gameObject)
      {
        // Clamped to 1 to _maxPage; at either end the same page number is dispatched again.
        // Nothing is rendered here; the page number only goes out in the event.
        _curPage = Mathf.Max(1, _curPage - 1);
        Event.Dispatch(PanelCommercialEventType.CLICK_CHANGE_PAGE, new PanelCommercialEvent(_curPage));
      }
      else if(go == _nextPageBtn.gameObject)
      {
        _curPage = Mathf.Min(_maxPage, _curPage + 1);
        Event.Dispatch(PanelCommercialEventType.CLICK_CHANGE_PAGE, new PanelCommercialEvent(_curPage));
      }
    }

    private void OnClickBackBtn(GameObject go)
    {
      SetActive(false);
      // Leaving through the back button also locks the scene's key input; ClosePanel does not.
      SingletonBase<SceneGlobal>.Instance.InputKey.Lock = true;
      Event.Dispatch(PanelCommercialEventType.CLICK_BACK_BTN, new PanelCommercialEvent());
    }

    public void ClosePanel()
    {
      SetActive(false);      
      // Dispatched with no event object, unlike the back button's dispatch.
      Event.Dispatch(PanelCommercialEventType.CLICK_BACK_BTN);
    }

    private void CheckTime()
    {
      for(int i = 0; i < _idx.Length; i++)
      {
        CommercialDesignData comData = _comTable.GetDesignData(_idx[i]);
        // The window runs from midnight of the start day through 23:59:59 of the end day, with
        // both ends included.
        DateTime start = new DateTime(comData.start_year, comData.start_month, comData.start_day, 0, 0, 0);
        DateTime end = new DateTime(comData.end_year, comData.end_month, comData.end_day, 23, 59, 59);
        int nowTime = ConstTime.GetNowTimeStamp();
        DateTime now = ConstTime.GetDateTimeByInt(nowTime);
        if(now >= start && now <= end)
        {
          SetComTable(comData.order);
        }
      }
    }

    private void SetComTable(int order)
    {
      _order.Add(order);
    }

    private void StartAlign()
    {
      HidePageBtn(1);
      // Sets the layout for page 1: if any entry with the smallest order has no picture, the text
      // block is moved into the picture's place.
      int curOrder = _order[0];
      for(int i = 0; i < _idx.Length; i++)
      {
        CommercialDesignData comData = _comTable.GetDesignData(_idx[i]);
        if(curOrder == comData.order && comData.type_pic == string.Empty)
        {
          _comUITable.SetAlign(true);
        }
      }
    }

    private void SetPageInfo(int idx, int page)
    {
      HidePageBtn(page);
      // Restores the scroll panel to its saved starting view before the new page is filled in.
      _panel.clipOffset = _panelOffset;
      _panel.transform.localPosition = _panelPos;
      int curOrder = _order[idx];
      for(int i = 0; i < _idx.Length; i++)
      {
        CommercialDesignData com = _comTable.GetDesignData(_idx[i]);
        // If several entries share an order, each writes the same labels in turn, and the last
        // one's values remain.
        if(curOrder == com.order)
        {
          _typeTitle.text = com.type_title;
          // With a picture, the text returns to its saved position; without one, it moves into the
          // picture's place.
          if(com.type_pic != string.Empty)
          {
            _comUITable.SetAlign(false);
            _comUITable.SetTypePic(com.type_pic);
          }
          else if(com.type_pic == string.Empty)
          {
            _comUITable.SetAlign(true);
          }
          _comUITable.SetTypeContent(com.type_content);
          SetUpdateTitle(com.type);
        }
      }
      _scrollView.ResetPosition();
    }

    private void SetUpdateTitle(int type)
    {
      // Type values other than 1 and 2 leave the header text unchanged.
      if(type == (int)CommercialType.commonUpdate)
      {
        SysMsgDesignData sysMsgData = _sysMsgTable.GetDesignData((int)Game.Common.SysMsgID.CommercialCommonUpdate);
        _updateType.text = sysMsgData.text;
      }
      else if(type == (int)CommercialType.activeUpdate)
      {
        SysMsgDesignData sysMsgData = _sysMsgTable.GetDesignData((int)Game.Common.SysMsgID.CommercialActiveUpdate);
        _updateType.text = sysMsgData.text;
      }
    }

    private void HidePageBtn(int page)
    {
      // Page 1 hides the previous button and the last page hides the next button, so a single page
      // hides both.
      if(page == 1)
      {
        _prePageBtn.gameObject.SetActive(false);
      }
      else if(page != 1)
      {
        _prePageBtn.gameObject.SetActive(true);
      }
      if(page == _maxPage)
      {
        _nextPageBtn.gameObject.SetActive(false);
      }
      else if(page != _maxPage)
      {
        _nextPageBtn.gameObject.SetActive(true);
      }
    }
  }

  /// <summary>
  /// Picture and text widgets of the commercial page, serialized as part of PanelCommercial.
  /// </summary>
  [Serializable]
  public class CommercialUI
  {
    [SerializeField] private AssignTextureCtrl _typePic;
    [SerializeField] private GameObject _goTypeContent;
    [SerializeField] private UILabel _typeContent;
    /// <summary>
    /// The text block's original local position, captured by Init before any SetAlign call moves
    /// it.
    /// </summary>
    private Vector3 _contentTrans;

    public void Init()
    {
      _contentTrans = _goTypeContent.transform.localPosition;
    }

    public void SetTypePic(string pic)
    {
      bool isAsyncRes = false;
      string sFileName = FilePath.StaticPath;
      isAsyncRes = true;
      // Pictures are loaded asynchronously from the asset host's static path; an empty name loads
      // nothing.
      sFileName = AssetBundlePath.Host + FilePath.StaticPath;
      if(false == string.IsNullOrEmpty(pic))
      {
        _typePic.SetTexture(sFileName, pic, string.Empty, isAsyncRes, null);
      }
    }

    public void SetTypeContent(string content)
    {
      _typeContent.text = content;
    }

    public void SetAlign(bool empty)
    {
      // The current picture is cleared first in both cases; SetPageInfo calls SetTypePic
      // afterwards to load a new one.
      _typePic.RemoveTexture();
      if(empty)
      {
        _goTypeContent.transform.localPosition = _typePic.gameObject.transform.localPosition;
      }
      else if(!empty)
      {
        _goTypeContent.transform.localPosition = _contentTrans;
      }
    }
  }

  /// <summary>
  /// Event payload for the commercial panel, carrying a page number or nothing.
  /// </summary>
  public sealed class PanelCommercialEvent : EventBase
  {
    private object _value;

    public PanelCommercialEvent()
    {
    }

    public PanelCommercialEvent(object value)
    {
      _value = value;
    }

    public object Value
    {
      get
      {
        return _value;
      }
    }
  }
}
