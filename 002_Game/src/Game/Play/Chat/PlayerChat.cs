/*
 * Keeps up to the 100 most recent chat messages and sends and receives chat over the server RPC.
 * Outgoing text is encoded as UTF-8 and sent directly, without an async operation. Incoming
 * commands go through OnClientCmdReceived, which reads the result code, decodes the byte arrays
 * and shows a notice for known errors. Received chat JSON goes to ReceiveMessage, which builds
 * messages, trims the list and dispatches one event carrying the new batch.
 */
using Game.Chatroom;
using Game.Common;
using Game.Core.Async;
using Game.Core.Common;
using Game.Play;
using Game.Core.Event;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Form.Table;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Game.Play.Chat
{
    public sealed class PlayerChat
    {
        public EventDispatcher<ChatEvent> Event;

        private List<ChatMessage> _messages;

        public PlayerChat() {
            Event = new EventDispatcher<ChatEvent>();
            _messages = new List<ChatMessage>();
        }

        /// <summary>
        /// Returns the live list, not a copy. ClearMessage swaps in a new list, so references taken
        /// earlier keep the old messages.
        /// </summary>
        public List<ChatMessage> messages {
            get { return _messages; }
        }

        public void ClearMessage()
        {
            _messages = new List<ChatMessage>();
        }

        public void ReceiveMessage(string strArg)
        {
            if (null == _messages) {
                _messages = new List<ChatMessage>();
            }

            var characterTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
            Game.Form.Row.CharacterDesignData character;

            var newMsgs = new List<ChatMessage>();
            // The payload is a JSON array of objects whose fields are read by the string keys "2"
            // to "6".
            var msgArray = JsonConvert.DeserializeObject<List<JObject>>(strArg);

            foreach (var msg in msgArray)
            {
                ChatMessage newMsg = new ChatMessage();
                newMsg.charID = (int)msg["2"];
                newMsg.name = (string)msg["3"];
                newMsg.account = (string)msg["4"];
                newMsg.message = (string)msg["5"];
                newMsg.timestamp = (long)msg["6"];

                /// get character icon
                character = characterTable.GetDesignData(newMsg.charID);
                // A message whose character id has no table row keeps the default icon id.
                if (null != character)
                {
                    newMsg.iconID = character.icon;
                }

                _messages.Add(newMsg);

                // Trimming after each add keeps at most 100 stored. With 100 stored and 3 new,
                // each add drops the oldest, yet the event still carries all 3.
                TruncateData();

                newMsgs.Add(newMsg);
            }

            Event.Dispatch(ChatEventType.NEW_CHAT_MESSAGE, new ChatEvent(newMsgs));
        }

        private void TruncateData()
        {
            if (null == _messages)
            {
                return;
            }

            if (_messages.Count > 100)
            {
                // Removes the oldest entries from the front; e.g. 103 messages lose the first 3.
                int m = _messages.Count - 100;
                _messages.RemoveRange(0, m);
            }
        }

        public void SendChat(string str)
        {
            List<uint> intArgs = new List<uint>();
            intArgs.Add(1);

            List<byte[]> strArgs = new List<byte[]>();
            strArgs.Add(System.Text.Encoding.UTF8.GetBytes(str)); 

            SendServerReq(ChatRpcCmd.SendChat, intArgs, strArgs);
        }

        /// <summary>
        /// RPC server method, sends server method request
        /// </summary>
        public void SendServerReq(ChatRpcCmd cmd, List<uint> intArgs, List<byte[]> strArgs)
        {
            SolbeNix.ServerRpc.PlayerChatServerCmd((uint)cmd, intArgs, strArgs);
        }

        public void OnClientCmdReceived(ChatRpcCmd cmd, List<uint> intArgs, List<byte[]> strArgs)
        {
            // The first integer is the result code, so intArgs must hold at least one value.
            ChatRpcErrno errno = (ChatRpcErrno)intArgs[0];
            List<string> strReply = new List<string>();
            for (int i = 0; i < strArgs.Count; ++i)
            {
                strReply.Add(System.Text.Encoding.UTF8.GetString(strArgs[i]));
            }
            // On error, a notice is shown only for the two known codes and other codes are
            // ignored; either way the command is not processed.
            if (errno != ChatRpcErrno.Success)  // error
            {
                switch (errno)
                {
                    case ChatRpcErrno.CooldownNotOver:// show system message that the request's cold down is not over
                        SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.CooldownNotOver);
                        break;
                    case ChatRpcErrno.ExceedMaxLength:
                        SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.ChatExceedMaxLength);
                        break;
                    default:
                        break;
                }
                return;
            }
            // Only ReceiveChat is acted on, and only its first string is used.
            switch (cmd)
            {
                case ChatRpcCmd.ReceiveChat:
                    ReceiveMessage(strReply[0]);
                    break;
            }
        }
    }
}
