/*
 * Opens the chatroom panel, wires it to the player's chat and channel data, and closes it again.
 * OpenChatroom activates this object, whose OnEnable resets both state flags, then asks
 * SceneGlobal to load the panel. OnPanelLoaded fills the panel and subscribes to its UI events and
 * to the new-message and channel-change events. Panel events send chat, close the room, fetch
 * channel counts or switch channel; the last two run as coroutines that poll a request. Setting
 * IsDone deactivates the object, and OnDisable removes every listener added here, so each open
 * subscribes afresh.
 */
namespace Game.Chatroom
{
  using Game.Core.Common;
  using Game.Core.Form;
  using Game.Gui.Panel;
  using Game.Core.Scene;
  using Game.Core.Gui.Panel;
  using Game.Play;
  using Game.Play.Chat;
  using Game.Play.Channel;
  using System.Collections;
  using UnityEngine;
  using Game.Common;

  public class ChatroomCtrl : MonoBehaviour
  {
    public delegate void ChatroomCtrlIsDone();
    public ChatroomCtrlIsDone doneCb;

    public bool IsDone
    { 
      get{     
        return _isDone;
      }
      // Acts only on a change. Turning true deactivates the object first, which runs OnDisable and
      // drops the listeners, then invokes doneCb if one is set.
      private set{
        if (_isDone != value)
        {
          _isDone = value;
          if (_isDone)
          {
            this.gameObject.SetActive(false);

            if (doneCb != null)
              doneCb();
          }
        }
      }
    }
    private bool _isDone = false;

    public delegate void ChatroomCtrlIsOpened();
    public ChatroomCtrlIsOpened openedCb;

    public bool IsOpened
    { 
      get{     
        return _isOpened;
      }
      // Fires openedCb only on a change to true; the reset to false in OnEnable fires nothing.
      private set{
        if (_isOpened != value)
        {
          _isOpened = value;
          
          if (_isOpened && openedCb != null)
            openedCb();
        }
      }
    }
    private bool _isOpened = false;

    /// <summary>
    /// タウンチャット画面
    /// </summary>
    PanelChatroom _panelChatroom;

    public void OpenChatroom()
    {
      this.gameObject.SetActive(true);

      SingletonBase<SceneGlobal>.Instance.OpenChatroom(OnPanelLoaded);
    }

    public void CloseChatroom()
    {
      // Before the panel has loaded this does nothing, so IsDone stays false and doneCb is not
      // called.
      if(_panelChatroom != null)
      {
        _panelChatroom.SetActive(false);        
        IsDone = true;
      }
    }

    private void Awake()
    {
      
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
      // These resets go through the setters, which act only on a change, so going to false never
      // deactivates the object or fires a callback.
      IsDone = false;
      IsOpened = false;
    }

    private void OnDisable()
    {
      var playerChat = SingletonBase<Player>.Instance.PlayerChat;
      playerChat.Event.RemoveListener<ChatEvent>(ChatEventType.NEW_CHAT_MESSAGE, ReceiveChatMessage);

      var playerChannel = SingletonBase<Player>.Instance.PlayerChannel;
      playerChannel.Event.RemoveListener<PlayerChannelEvent>(PlayerChannelEvent.CHANGE, ChannelOnChange);
            
      if(_panelChatroom != null)
      {
        _panelChatroom.Event.RemoveListener<PanelChatroomEvent>(PanelChatroomEventType.SEND_MESSAGE, SendChatMessage);
        _panelChatroom.Event.RemoveListener<PanelChatroomEvent>(PanelChatroomEventType.CLOSE_ON_CLICK, CloseOnClick);
        _panelChatroom.Event.RemoveListener<PanelChatroomEvent>(PanelChatroomEventType.CHANNEL_UI_ON_OPEN, ChannelUIOnOpen);
        _panelChatroom.Event.RemoveListener<PanelChatroomEvent>(PanelChatroomEventType.CHANNEL_SELECT, ChannelOnSelect);
      }
    }

    private void Update()
    {
      
    }

    void OnPanelLoaded(string panelName, GameObject panelGo, PanelException exception, params object[] args)
    {
      // Only the chatroom panel is set up here; the player subscriptions below run for any panel
      // name.
      if (panelName == PanelNameDefine.PANEL_CHATROOM)
      {
        _panelChatroom = SingletonBase<PanelManager>.Instance.GetPanel<PanelChatroom>(PanelNameDefine.PANEL_CHATROOM);

        //試しリストを取る
        _panelChatroom.SetDesignData(SingletonBase<DesignTableManager>.Instance.GetDesignTable<Game.Form.Table.SysMsgDesignTable>());
        _panelChatroom.SetChatMessage(SingletonBase<Player>.Instance.PlayerChat.messages);
        _panelChatroom.SetChannelNo(SingletonBase<Player>.Instance.PlayerChannel.ChannelNo);

        //試し実装、UIから伝えるイベント　版
        _panelChatroom.Event.AddListener<PanelChatroomEvent>(PanelChatroomEventType.SEND_MESSAGE, SendChatMessage);
        _panelChatroom.Event.AddListener<PanelChatroomEvent>(PanelChatroomEventType.CLOSE_ON_CLICK, CloseOnClick);
        _panelChatroom.Event.AddListener<PanelChatroomEvent>(PanelChatroomEventType.CHANNEL_UI_ON_OPEN, ChannelUIOnOpen);
        _panelChatroom.Event.AddListener<PanelChatroomEvent>(PanelChatroomEventType.CHANNEL_SELECT, ChannelOnSelect);
       
        _panelChatroom.SetActive(true);
        IsOpened = true;
      }

      var playerChat = SingletonBase<Player>.Instance.PlayerChat;
      // HasListener keeps the same handler from being added twice if this callback runs more than
      // once while the object is enabled.
      if(!playerChat.Event.HasListener<ChatEvent>(ChatEventType.NEW_CHAT_MESSAGE, ReceiveChatMessage))
        playerChat.Event.AddListener<ChatEvent>(ChatEventType.NEW_CHAT_MESSAGE, ReceiveChatMessage);

      var playerChannel = SingletonBase<Player>.Instance.PlayerChannel;
      if(!playerChannel.Event.HasListener<PlayerChannelEvent>(PlayerChannelEvent.CHANGE, ChannelOnChange))
        playerChannel.Event.AddListener<PlayerChannelEvent>(PlayerChannelEvent.CHANGE, ChannelOnChange);
    }

    void SendChatMessage(PanelChatroomEvent evt)
    {
      var text = (string)evt.Value;
      
      var playerChat = SingletonBase<Player>.Instance.PlayerChat;
      
      playerChat.SendChat(text);
    }

    void CloseOnClick(PanelChatroomEvent evt)
    {
      _panelChatroom.SetActive(false);
      IsDone = true;
    }

    void ChannelUIOnOpen(PanelChatroomEvent evt)
    {
      StartCoroutine(GetChatCnt());
    }

    void ChannelOnSelect(PanelChatroomEvent evt)
    {
      var chno = (int)evt.Value;
      StartCoroutine(ChangeChannel(chno));
    }

    void ReceiveChatMessage(ChatEvent evt)
    {
      //リロードする
      _panelChatroom.RefleshMessage();
    }

    void ChannelOnChange(PlayerChannelEvent evt)
    {
      //クリア訊息
      SingletonBase<Player>.Instance.PlayerChat.ClearMessage();
      // The player's message list is cleared first, then handed back to the panel together with
      // the new channel number.
      var playerChat = SingletonBase<Player>.Instance.PlayerChat;
      _panelChatroom.SetChatMessage(playerChat.messages);
      _panelChatroom.SetChannelNo(SingletonBase<Player>.Instance.PlayerChannel.ChannelNo);
    }

    IEnumerator GetChatCnt()
    {
      var playerChannel = SingletonBase<Player>.Instance.PlayerChannel;
      var req = playerChannel.SendCntReq() as ChannelCntReq;
      if (req != null)
      {
        // Polls once per frame until the request finishes.
        while (!req.IsDone)
          yield return null;

        // A timeout shows the global timeout message and stops, leaving the channel list
        // unchanged.
        if (req.TimeOut)
        {
          SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
          yield break;
        }

        // A null count leaves the panel's channel list as it was.
        if(req.cnt != null)
          _panelChatroom.SetChannelList(req.cnt);
      }

    }

    IEnumerator ChangeChannel(int chno)
    {
      var playerChannel = SingletonBase<Player>.Instance.PlayerChannel;
      // If the returned request is not a ChannelCntReq, the cast yields null and the coroutine
      // ends at once. On success nothing further happens here.
      var req = playerChannel.SendChangeReq(chno) as ChannelCntReq;
      if (req != null)
      {
        while (!req.IsDone)
          yield return null;

        if (req.TimeOut)
        {
          SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
          yield break;
        }
      }
    }
  }
}
