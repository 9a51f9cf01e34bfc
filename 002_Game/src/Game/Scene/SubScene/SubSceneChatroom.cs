/*
 * Runs the chatroom sub-scene. On enable it asks SceneGlobal to open the chatroom panel and
 * subscribes to the player's chat and channel events, checking HasListener first so that
 * re-enabling does not add duplicates. When the panel loads it receives the current messages and
 * channel number, its send, close, channel-list and channel-select events are hooked up, and
 * Progress gains 1. Channel requests run as coroutines that poll once per frame and send the game
 * back to init on timeout. A channel change clears the stored messages and refills the panel.
 * Disable removes the player listeners and the panel listeners.
 */
using System;
using System.Collections;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form.Table;
using Game.Play;
using Game.Play.Channel;
using Game.Play.Chat;
using Game.Gui.Panel;
using UnityEngine;

namespace Game.Scene.SubScene
{

    public sealed class SubSceneChatroomEvent : Game.Core.Event.EventBase
    {
        private object _value;

        public SubSceneChatroomEvent() { }
        public SubSceneChatroomEvent(object value) { _value = value; }

        public object Value { get { return _value; } }
    }

    public class SubSceneChatroom : SceneBase
    {

        [SerializeField]
        private Transform _centerAnchor;

        private PanelChatroom _panelChatroom;

        protected override void OnSceneAwake()
        {
            SceneName = "chatroom";
        }

        protected override void OnSceneStart() { }

        protected override void OnSceneUpdate() { }

        protected override void OnSceneEnabled()
        {
            // The panel is opened through SceneGlobal rather than PanelManager directly; the
            // result arrives in OnPanelLoaded.
            SceneGlobal.Instance.OpenChatroom( OnPanelLoaded);
            PlayerChat playerChat = Player.Instance.PlayerChat;
            if (!playerChat.Event.HasListener(ChatEventType.NEW_CHAT_MESSAGE, ReceiveChatMessage))
            {
                playerChat.Event.AddListener(ChatEventType.NEW_CHAT_MESSAGE, ReceiveChatMessage);
            }

            PlayerChannel playerChannel = Player.Instance.PlayerChannel;
            if(!playerChannel.Event.HasListener(PlayerChannelEvent.CHANGE, ChannelOnChange)){
                playerChannel.Event.AddListener(PlayerChannelEvent.CHANGE, ChannelOnChange);
            }
        }

        protected override void OnSceneDisabled()
        {
            // The player listeners are removed unconditionally, matching the guarded adds made in
            // OnSceneEnabled.
            PlayerChat playerChat = Player.Instance.PlayerChat;
            playerChat.Event.RemoveListener(ChatEventType.NEW_CHAT_MESSAGE, ReceiveChatMessage);
            PlayerChannel playerChannel = Player.Instance.PlayerChannel;
            playerChannel.Event.RemoveListener(PlayerChannelEvent.CHANGE, ChannelOnChange);
            // Null when the panel never finished loading, in which case no panel listeners were
            // added.
            if (_panelChatroom != null)
            {
                _panelChatroom.Event.RemoveListener(PanelChatroomEventType.SEND_MESSAGE, SendChatMessage);
                _panelChatroom.Event.RemoveListener(PanelChatroomEventType.CLOSE_ON_CLICK, CloseOnClick);
                _panelChatroom.Event.RemoveListener(PanelChatroomEventType.CHANNEL_UI_ON_OPEN, ChannelUIOnOpen);
                _panelChatroom.Event.RemoveListener(PanelChatroomEventType.CHANNEL_SELECT, ChannelOnSelect);
            }
        }

        protected override void OnSceneDestroy()
        {

        }


        private void OnPanelLoaded(string panelName, GameObject panelGo, PanelException exception, params object[] args)
        {
            switch (panelName)
            {
                case "panel_chatroom":
                    _panelChatroom = PanelManager.Instance.GetPanel<PanelChatroom>("panel_chatroom");
                    _panelChatroom.SetDesignData(DesignTableManager.Instance.GetDesignTable<SysMsgDesignTable>());
                    // Seeds the panel with the messages already stored; later arrivals only
                    // trigger RefleshMessage.
                    _panelChatroom.SetChatMessage(Player.Instance.PlayerChat.messages);
                    _panelChatroom.SetChannelNo(Player.Instance.PlayerChannel.ChannelNo);
                    _panelChatroom.Event.AddListener(PanelChatroomEventType.SEND_MESSAGE, SendChatMessage);
                    _panelChatroom.Event.AddListener(PanelChatroomEventType.CLOSE_ON_CLICK, CloseOnClick);
                    _panelChatroom.Event.AddListener(PanelChatroomEventType.CHANNEL_UI_ON_OPEN, ChannelUIOnOpen);
                    _panelChatroom.Event.AddListener(PanelChatroomEventType.CHANNEL_SELECT, ChannelOnSelect);
                    // The panel is this scene's only loading step, so it supplies the full
                    // progress of 1.
                    Progress += 1;
                    break;
            }
        }

        private void SendChatMessage(PanelChatroomEvent evt)
        {
            // The panel must send a string payload, or this cast throws.
            var message = (string)evt.Value;
            Player.Instance.PlayerChat.SendChat(message);
        }

        private void CloseOnClick(PanelChatroomEvent evt)
        {
            IsDone = true;
        }

        private void ChannelUIOnOpen(PanelChatroomEvent evt)
        {
            StartCoroutine(GetChatCnt());
        }

        private void ChannelOnSelect(PanelChatroomEvent evt)
        {
            // The payload must be a boxed int channel number.
            int number = (int)evt.Value;
            StartCoroutine(ChangeChannel(number));
        }

        private void ReceiveChatMessage(ChatEvent evt)
        {
            // A message that arrives before the panel exists is skipped here but still appears
            // through SetChatMessage when the panel loads.
            if (_panelChatroom != null) { _panelChatroom.RefleshMessage(); }
        }

        private void ChannelOnChange(PlayerChannelEvent evt)
        {
            // The messages are cleared even without a panel, so the old channel's messages are not
            // shown after a switch.
            Player.Instance.PlayerChat.ClearMessage();
            if (_panelChatroom == null) { return; }
            _panelChatroom.SetChatMessage(Player.Instance.PlayerChat.messages);
            _panelChatroom.SetChannelNo(Player.Instance.PlayerChannel.ChannelNo);
        }


        private IEnumerator GetChatCnt()
        {
            ChannelReq pktReq = Player.Instance.PlayerChannel.SendCntReq();
            // If the returned request is not a ChannelCntReq, the coroutine ends at once without
            // waiting or updating the list.
            ChannelCntReq req = pktReq as ChannelCntReq;
            if (req == null) { yield break; }
            while (!req.IsDone)
            {
                yield return null;
            }
            if (req.TimeOut)
            {
                SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
            // The channel list is only refreshed when the reply carried counts.
            if (req.cnt != null)
            {
                _panelChatroom.SetChannelList(req.cnt);
            }
        }

        /// <summary>
        /// Only waits for the reply and handles a timeout. The panel itself is refreshed by
        /// ChannelOnChange when the channel CHANGE event fires.
        /// </summary>
        private IEnumerator ChangeChannel(int chno)
        {
            ChannelReq pktReq = Player.Instance.PlayerChannel.SendChangeReq(chno);
            ChannelCntReq req = pktReq as ChannelCntReq;
            if (req == null) { yield break; }
            while (!req.IsDone)
            {
                yield return null;
            }
            if (req.TimeOut)
            {
                SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }
    }

}
