/*
 * Runs the chat room panel. The owner pushes in messages, channel occupancy and the current
 * channel number, and button clicks go back out as PanelChatroomEvent dispatches on Event. Message
 * rows are pooled inside a UITable and cloned from the first row as needed, and the scroll view's
 * pivot follows the total row height. Channel buttons map by index onto _channelList, which both
 * RefleshChannelUI and ChannelButtonOnClick read. SetDesignData must come before SetChannelNo or
 * SetChannelList because both read _sysMsgTable. The option sub-panel snapshots the toggle values
 * when it opens and writes any changed ones to ClientPrefs when it closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Core.Model;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Chatroom;

namespace Game.Gui.Panel
{
  public class PanelChatroom : PanelBase
  {
    [SerializeField] private UIButton _closeButton;
    [SerializeField] private UIButton _channelSelectButton;
    [SerializeField] private UIButton _optionButton;
    [SerializeField] private UIButton _sendButton;
    [SerializeField] private UIInput _uiInput;
    [SerializeField] private UILabel _inputLabel;
    [SerializeField] private UIScrollView _chatScrollView;
    [SerializeField] private UILabel _channelLabel;
    [SerializeField] private GameObject _channelUI;
    [SerializeField] private UIButton _channelCloseButton;
    [SerializeField] private UIButton[] _channelButtons;
    [SerializeField] private UICustomScrollView _channelScrollView;
    [SerializeField] private GameObject _optionUI;
    [SerializeField] private UIButton _optionCloseButton;
    [SerializeField] private UIToggle[] _displayToggle;
    [SerializeField] private UIToggle[] _soundToggle;

    private SysMsgDesignTable _sysMsgTable;
    /// <summary>
    /// Labels found under each channel button, kept in the same order as _channelButtons.
    /// </summary>
    private UILabel[] _channelStates;
    /// <summary>
    /// Messages last passed to SetChatMessage; the list is held by reference, not copied, and
    /// RefleshMessage renders it.
    /// </summary>
    private List<ChatMessage> _chatData;
    /// <summary>
    /// Pool of message rows: it starts with the rows already placed under the table and only ever
    /// grows.
    /// </summary>
    private List<CRUIMessage> _uiMessages;
    private UITable _chatUITable;
    /// <summary>
    /// Occupant count per channel number, merged across SetChannelList calls.
    /// </summary>
    private Dictionary<int, int> _channelCnt;
    /// <summary>
    /// Channel numbers in _channelCnt's enumeration order; entry i belongs to channel button i.
    /// </summary>
    private List<int> _channelList;
    /// <summary>
    /// Threshold compared against the summed UIHeight of the visible rows to choose the scroll
    /// pivot.
    /// </summary>
    private int _chatDisplayHeight = 568;

    /// <summary>
    /// Channel currently joined, as last given to SetChannelNo; clicking that channel's button
    /// raises no event.
    /// </summary>
    private int _chno;

    /// <summary>
    /// Toggle values captured when the option panel opens, used to detect changes when it closes.
    /// </summary>
    private bool _display, _sound;

    public PanelChatroom()
    {
    }

    public EventDispatcher<PanelChatroomEvent> Event { get; private set; }

    protected override void OnPanelAwake()
    {
      Event = new EventDispatcher<PanelChatroomEvent>();

      _channelStates = new UILabel[_channelButtons.Length];
      for(int i=0; i<_channelButtons.Length; i++)
      {
        _channelStates[i] = _channelButtons[i].GetComponentInChildren<UILabel>();
        // All channel buttons share one click handler, which finds the pressed button by comparing
        // GameObjects.
        _channelButtons[i].gameObject.GetAddComponent<UIEventListener>().onClick = this.ChannelButtonOnClick;
      }

      EventDelegate.Add(_channelSelectButton.onClick, ChannelSelectOnClick);
      EventDelegate.Add(_channelCloseButton.onClick, ChannelCloseOnClick);
      EventDelegate.Add(_optionButton.onClick, OptionOnClick);
      EventDelegate.Add(_optionCloseButton.onClick, OptionCloseOnClick);
      EventDelegate.Add(_closeButton.onClick, CloseOnClick);
      EventDelegate.Add(_sendButton.onClick, SendOnClick);
      _chatUITable = _chatScrollView.GetComponentInChildren<UITable>();
      // Rows already present in the scene seed the pool; RefleshMessage clones _uiMessages[0], so
      // at least one such row must exist.
      CRUIMessage[] uiMessage = _chatUITable.GetComponentsInChildren<CRUIMessage>();
      _uiMessages = new List<CRUIMessage>();
      for(int i=0; i<uiMessage.Length; i++)
      {
        _uiMessages.Add(uiMessage[i]);
      }
    }

    protected override void OnPanelStart()
    {
    }

    protected override void OnPanelUpdate()
    {
    }

    protected override void OnPanelEnable()
    {
      // Channel buttons stay hidden until a channel list arrives.
      for(int i=0; i<_channelButtons.Length; i++)
      {
        _channelButtons[i].gameObject.SetActive(false);
      }
      // A stored 0 means the messages are shown, which selects the first toggle of the pair;
      // OptionCloseOnClick writes the same mapping back.
      if(ClientPrefs.ShowChatMessage == 0)
      {
        SetDisplayToggle(true);
      }
      else
      {
        SetDisplayToggle(false);
      }
      if(ClientPrefs.PlayChatSound == 0)
      {
        SetSoundToggle(true);
      }
      else
      {
        SetSoundToggle(false);
      }
      
      // Refreshes the message rows every 60 seconds, starting 60 seconds after enable;
      // OnPanelDisable cancels it so repeats do not stack up across several enables.
      InvokeRepeating("UpdateScrollView", 60f, 60f);
    }

    protected override void OnPanelDisable()
    {
      CancelInvoke("UpdateScrollView");
    }

    protected override void OnPanelDestroy()
    {
      Event = null;
    }

    public void SetDesignData(SysMsgDesignTable sysMsgTable)
    {
      _sysMsgTable = sysMsgTable;
    }

    public void SetDisplayToggle(bool b)
    {
      // optionCanBeNone is lifted while both values are written so the toggle group cannot refuse
      // to turn off its selected member, then restored so the user cannot clear both.
      _displayToggle[0].optionCanBeNone = true;
      _displayToggle[1].optionCanBeNone = true;
      if(b == true)
      {
        _displayToggle[0].value = true;
        _displayToggle[1].value = false;
      }
      else
      {
        _displayToggle[0].value = false;
        _displayToggle[1].value = true;
      }
      _displayToggle[0].optionCanBeNone = false;
      _displayToggle[1].optionCanBeNone = false;
    }

    public void SetSoundToggle(bool b)
    {
      // Same pair handling as SetDisplayToggle: index 0 is on for true, index 1 is on for false.
      _soundToggle[0].optionCanBeNone = true;
      _soundToggle[1].optionCanBeNone = true;
      if(b == true)
      {
        _soundToggle[0].value = true;
        _soundToggle[1].value = false;
      }
      else
      {
        _soundToggle[0].value = false;
        _soundToggle[1].value = true;
      }
      _soundToggle[0].optionCanBeNone = false;
      _soundToggle[1].optionCanBeNone = false;
    }

    public void SetChatMessage(List<ChatMessage> messages)
    {
      _chatData = messages;
      RefleshMessage();
    }

    public void SetChannelList(Dictionary<int, int> list)
    {
      // An empty update is ignored, and the buttons stay as they were.
      if(list.Count == 0)
      {
        return;
      }
      if(_channelCnt == null)
      {
        // The first non-empty dictionary is kept by reference, so later merges write into that
        // caller's dictionary.
        _channelCnt = list;
      }
      else
      {
        // Later lists update the counts of known channels and add new ones; channels missing from
        // an update keep their old counts.
        foreach(var c in list)
        {
          if(_channelCnt.ContainsKey(c.Key))
          {
            _channelCnt[c.Key] = c.Value;
          }
          else
          {
            _channelCnt.Add(c.Key, c.Value);
          }
        }
      }
      
      // Rebuilt from scratch so the button indices match the merged dictionary.
      _channelList = new List<int>();
      foreach(var c in _channelCnt)
      {
        _channelList.Add(c.Key);
      }
      RefleshChannelUI();
    }

    public void SetChannelNo(int chno)
    {
      // The looked-up format text receives chno as its first format argument.
      SysMsgDesignData data = _sysMsgTable.GetDesignData((int)Game.Common.SysMsgID.ChannelCurrentText);
      _chno = chno;
      _channelLabel.text = string.Format(data.text, chno);
    }

    public void RefleshMessage()
    {
      if(_chatData == null)
      {
        return;
      }
      int height = 0;
      // Grows the pool by cloning the first row until there is one row per message; rows are never
      // destroyed, so a shorter list only hides the extra rows.
      while(_uiMessages.Count < _chatData.Count)
      {
        GameObject go = (GameObject)GameObject.Instantiate(_uiMessages[0].gameObject);
        // Parented under the table so Reposition lays it out with the other rows; the scale is
        // reset to one after reparenting.
        go.transform.parent = _chatUITable.transform;
        go.transform.localScale = Vector3.one;
        CRUIMessage cruiMessage = go.GetComponent<CRUIMessage>();
        _uiMessages.Add(cruiMessage);
      }
      for(int i=0; i<_uiMessages.Count; i++)
      {
        if(i<_chatData.Count)
        {
          _uiMessages[i].SetMessage(_chatData[i]);
          _uiMessages[i].gameObject.SetActive(true);
          // Only visible rows count toward the height; for example, ten rows with a UIHeight of 60
          // give 600, which is above 568, so the bottom pivot is used.
          height += _uiMessages[i].UIHeight;
        }
        else
        {
          _uiMessages[i].gameObject.SetActive(false);
        }
      }
      // Content taller than the threshold is anchored at its bottom-left corner when ResetPosition
      // runs; shorter content is anchored top-left.
      if(height > _chatDisplayHeight)
      {
        _chatScrollView.contentPivot = UIWidget.Pivot.BottomLeft;
        _chatUITable.Reposition();
        _chatScrollView.ResetPosition();
      }
      else
      {
        _chatScrollView.contentPivot = UIWidget.Pivot.TopLeft;
        _chatUITable.Reposition();
        _chatScrollView.ResetPosition();
      }
    }

    private void RefleshChannelUI()
    {
      // All buttons are hidden first so buttons left over from a longer earlier list do not stay
      // visible.
      for(int i=0; i<_channelButtons.Length; i++)
      {
        _channelButtons[i].gameObject.SetActive(false);
      }
      if(_channelList == null)
      {
        return;
      }
      // A missing text falls back to an empty string.
      SysMsgDesignData data = _sysMsgTable.GetDesignData((int)Game.Common.SysMsgID.ChannelFullBtnText);
      string ngContext = data == null ? string.Empty : data.text;
      data = _sysMsgTable.GetDesignData((int)Game.Common.SysMsgID.ChannelBtnText);
      string okContext = data == null ? string.Empty : data.text;
      for(int i=0; i<_channelList.Count; i++)
      {
        // Channels beyond the number of buttons get no button, and the method returns here without
        // repositioning the grid.
        if(i>=_channelButtons.Length)
        {
          return;
        }
        _channelButtons[i].gameObject.SetActive(true);
        UILabel label = _channelButtons[i].gameObject.GetComponentInChildren<UILabel>();
        int channelNo = _channelList[i];
        // 50 or more occupants shows the full text on a disabled button, zero occupants hides the
        // button, and any other count shows the channel number in the normal text and enables the
        // button.
        if(_channelCnt[channelNo] >= 50)
        {
          label.text = ngContext;
          _channelButtons[i].isEnabled = false;
        }
        else if(_channelCnt[channelNo] == 0)
        {
          _channelButtons[i].gameObject.SetActive(false);
        }
        else
        {
          label.text = string.Format(okContext, channelNo);
          _channelButtons[i].isEnabled = true;
        }
      }
      
      UICustomGrid uiCustomGrid = _channelScrollView.GetComponentInChildren<UICustomGrid>();
      _channelScrollView.ResetPosition();
      uiCustomGrid.Reposition();
    }

    /// <summary>
    /// Returns false only when the item has no CRUIMessage; otherwise it shows the message for an
    /// in-range index and hides the row for any other index.
    /// </summary>
    private bool ChatDataBind(int itemIdx, UICustomScrollViewItem scrollViewItem)
    {
      CRUIMessage uiMessage = scrollViewItem.GetComponent<CRUIMessage>();
      if(null == uiMessage)
      {
        return false;
      }
      bool bRet = itemIdx >= 0 && itemIdx < _chatData.Count;
      if(bRet)
      {
        uiMessage.SetMessage(_chatData[itemIdx]);
      }
      uiMessage.gameObject.SetActive(bRet);
      return true;
    }

    private void UpdateScrollView()
    {
      // Re-applies each message to its existing row without repositioning the table; the loop
      // stops at whichever is shorter, the pool or the data.
      for(int i=0; i<_uiMessages.Count && _chatData != null && i<_chatData.Count; i++)
      {
        _uiMessages[i].SetMessage(_chatData[i]);
      }
    }

    private void ChannelButtonOnClick(GameObject go)
    {
      // Stays -1 when the clicked object is not a channel button; in that case no event is sent,
      // but the channel UI still closes.
      int btnNo = -1;
      for(int i=0; i<_channelButtons.Length; i++)
      {
        if(go == _channelButtons[i].gameObject)
        {
          btnNo = i;
        }
      }

      if(btnNo != -1)
      {
        // Button i shows _channelList[i], as set up by RefleshChannelUI.
        int channelNo = _channelList[btnNo];
        if(channelNo != _chno)
        {
          Event.Dispatch(PanelChatroomEventType.CHANNEL_SELECT, new PanelChatroomEvent(channelNo));
        }
      }
      _channelUI.gameObject.SetActive(false);
    }

    private void ChannelSelectOnClick()
    {
      _channelUI.SetActive(true);
      Event.Dispatch(PanelChatroomEventType.CHANNEL_UI_ON_OPEN, new PanelChatroomEvent());
    }

    private void ChannelCloseOnClick()
    {
      _channelUI.SetActive(false);
    }
    
    private void OptionOnClick()
    {
      _optionUI.SetActive(true);
      _display = _displayToggle[0].value;
      _sound = _soundToggle[0].value;
    }
    
    private void OptionCloseOnClick()
    {
      _optionUI.SetActive(false);
      // Only changed settings are written; a selected first toggle is stored as 0, which matches
      // the read in OnPanelEnable.
      if(_display != _displayToggle[0].value)
      {
        int b = _displayToggle[0].value == true ? 0 : 1;
        ClientPrefs.ShowChatMessage = b;
      }
      if(_sound != _soundToggle[0].value)
      {
        int b = _soundToggle[0].value == true ? 0 : 1;
        ClientPrefs.PlayChatSound = b;
      }
    }

    private void CloseOnClick()
    {
      // Hides the panel before notifying the owner.
      SetActive(false);
      Event.Dispatch(PanelChatroomEventType.CLOSE_ON_CLICK, new PanelChatroomEvent());
    }
    
    private void SendOnClick()
    {
      // Empty input sends nothing, but the field and its label are cleared either way.
      if(_uiInput.value != string.Empty)
      {
        Event.Dispatch(PanelChatroomEventType.SEND_MESSAGE, new PanelChatroomEvent(_uiInput.value));
      }
      _inputLabel.text = string.Empty;
      _uiInput.value = string.Empty;
    }
  }
}
