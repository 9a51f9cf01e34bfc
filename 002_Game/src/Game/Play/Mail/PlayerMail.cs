/*
 * Keeps the player's mailbox on the client. The mail list reply is parsed into Mail objects,
 * attachment replies mark mails as read and show notices, and local helpers drop expired or read
 * mails. Requests go out through SendServerReq as managed async ops with a 7-second timeout. All
 * replies arrive in OnClientCmdReceived, which dispatches to the handlers by command and errno and
 * completes the matching op last. MailCount is set from the server's count reply and recomputed
 * from the list when mails are removed, while UnreadMailCount is counted from the list on each
 * read.
 */
using System;
using System.Collections.Generic;
using TitanUtil;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Game.Common;
using Game.Core.Event;
using Game.Core.Scene;
using Game.Core.Common;
using Game.Core.Async;
using Game.Form.Row;
using Game.Form.Table;
using Game.Scene.Global;
using Game.Core.Form;

namespace Game.Play.Mail
{
    /// <summary>
    /// _mail基本信息单体
    /// </summary>
    public class Mail
    {
        public int format;// 邮件的格式
        public int itemId;// 发送的道具id
        public int amount;// 发送数量
        /// <summary>
        /// Seconds since 1970, compared against the current UTC time in RemoveExpiredMail.
        /// </summary>
        public long timestamp;// 发送时间
        public bool read;// 是否阅读过了
        public string uid;// 唯一ID
        /// <summary>
        /// Design-table row for itemId, looked up when the list is parsed; it stays null when the
        /// mail has no attachment.
        /// </summary>
        public ItemDesignData itemData;
    }

    /// <summary>
    /// 邮件
    /// </summary>
    public sealed class PlayerMail
    {
        public EventDispatcher<MailEvent> Event = new EventDispatcher<MailEvent>();

        // 邮箱邮件数
        private int _mailCount;
        public int MailCount
        {
            get { return _mailCount; }
        }

        // 未读邮件数，直接读取mailList中邮件
        public int UnreadMailCount
        {
            // Counted by walking the whole list on every read, so it follows the current read
            // flags; an empty list gives 0.
            get { 
                int unmreadCount  = 0;
				for (int i = 0; i < _mailList.Count; i++) {
					if(!_mailList[i].read) {
                        unmreadCount++;
                    }
                }
                return unmreadCount;
            }
        }

        // _mail基本信息
        private List<Mail> _mailList = new List<Mail>();
        public List<Mail> MailList
        {
            get
            {
                return _mailList;
            }
        }

        public Mail GetMail(int index)
        {
            // Out-of-range indices, including negative ones, log a warning and return null instead
            // of throwing.
            if (index >= 0 && index < _mailList.Count)
            {
                return _mailList[index];
            }
            Log.Warn("Invalid index.");
            return null;
        }

        public void RemoveExpiredMail()
        {
            if (_mailList == null)
				return;

            // Mails are gathered first and removed afterwards, because removing from _mailList
            // inside the index loop would skip entries.
            var removeList = new List<Mail>();
            for (int i = 0; i < _mailList.Count; i++) {
                double timeNowSecond = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
                // A mail lives 14 days (1,209,600 seconds) from its timestamp. One sent 15 days
                // ago gives 1,209,600 − 1,296,000 = −86,400, so it is removed.
                double mailLiveSecond = 14 * 24 * 3600 - (timeNowSecond - _mailList[i].timestamp);
                if(mailLiveSecond < 0) { 
                    removeList.Add (_mailList [i]);
                }
			}
            for (int i = 0; i < removeList.Count; i++) {
                _mailList.Remove (removeList[i]);
            }
            // The count follows the trimmed list, and CHANGE_MAIL_COUNT is raised even when
            // nothing was removed.
            _mailCount = _mailList.Count;
            Event.Dispatch(MailEventType.CHANGE_MAIL_COUNT, new MailEvent());
        }

        public void RemoveReadMail()
        {
            if (_mailList == null)
                return;

            var removeList = new List<Mail>();
            for (int i = 0; i < _mailList.Count; i++) {
                // The read flag is set only by ReceiveAttachment and ReceiveAllAttachments, so
                // this removes mails whose attachments were claimed.
                if(_mailList[i].read) { 
                    removeList.Add (_mailList [i]);
                }
            }
            for (int i = 0; i < removeList.Count; i++) {
                _mailList.Remove (removeList[i]);
            }
            _mailCount = _mailList.Count;
            Event.Dispatch(MailEventType.CHANGE_MAIL_COUNT, new MailEvent());
        }

        #region SetProperty

        /// <summary>
        /// 设置邮件列表
        /// </summary>
        void SetMailList(string strArg)
        {
            var itemDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            // Each list reply replaces the whole list, so mails missing from the reply disappear
            // and every mail starts unread.
            _mailList = new List<Mail>();
			List<JObject> parseMailList = JsonConvert.DeserializeObject<List<JObject>>(strArg);//邮件列表
            for (int i = 0; i < parseMailList.Count; i++) {//解析每封邮件
                JObject mailJson = parseMailList[i];
                Mail mail = new Mail();
                // Mail fields arrive under numeric string keys: "1" is the format, "2" the uid,
                // "4" the timestamp and "5" the attachment list.
                mail.format = (int)mailJson["1"];
                mail.uid = (string)mailJson["2"];
                mail.timestamp = (long)mailJson["4"];
                mail.read = false;
                // The attachment list is turned back into text and parsed again as a list of
                // objects. Only the first entry is used, reading keys "6" (item id) and "7"
                // (amount).
                var str = (mailJson["5"]).ToString();
                List<JObject> itemIdList = JsonConvert.DeserializeObject<List<JObject>>(str);
                if (itemIdList.Count > 0) {//解析附件物品，只取第一个
                    JObject itemIdJson = itemIdList [0];
                    mail.itemId = (int)itemIdJson["6"];
                    mail.amount = (int)itemIdJson["7"];
                }
                // With no attachments itemId stays 0, and no design data is looked up.
                if (mail.itemId != 0) {
                    mail.itemData = itemDesignTable.GetDesignData (mail.itemId);
                }
                _mailList.Add (mail);
            }               
            Event.Dispatch(MailEventType.RECEIVE_MAIL_LIST, new MailEvent());
        }

        /// <summary>
        /// 领取附件
        /// </summary>
        void ReceiveAttachment(List<string> strArgs)
        {
            // strArgs[0] names the claimed mail; an optional strArgs[1] holds a JSON array of
            // consume-action strings.
            var uid = strArgs[0];
            var acts_str = string.Empty;
            if(strArgs.Count > 1)
            {
                acts_str = strArgs[1];
                var consumeacts_strs = JsonConvert.DeserializeObject<List<string>>(acts_str);
                for(int i=0; i<consumeacts_strs.Count; i++)
                {
                    var act_str = consumeacts_strs[i].ToString();
                    // Each action string is converted, and null results are skipped. For each
                    // remaining one a notice is shown whose callback runs the round-end step
                    // afterwards.
                    var acts = SceneGlobal.Instance.Item.ConvertConsumeActions(act_str);
                    if (acts != null)
                    {
                        System.Action actCallback = () =>
                        {
                            SceneGlobal.Instance.Item.ExecuteConsumeRoundEnd(acts);
                        };
                        SceneGlobal.Instance.Item.ExecuteConsumeNoticeData(acts, actCallback);
                    }
                }
            }

            for(int i=0; i< _mailList.Count; i++){
                // Only the first mail with a matching uid is updated, and the RECEIVE_ATTACHMENT
                // event carries its list index. If no uid matches, no event is raised, but the
                // hints after the loop still run.
                if(_mailList[i].uid == uid)
                {
                    // 设置为已读
                    _mailList[i].read = true;
                    // 显示获得道具的面板！
                    if (acts_str == string.Empty)
                    {
                        // This item-change notice is built from the mail's own item id and amount.
                        // It is shown only when no action list came with the reply.
                        ChangeNoticeData changeData = new ChangeNoticeData(NoticeType.ItemChange);
                        changeData.SetChangeIdAndValue(_mailList[i].itemId, _mailList[i].amount);
                        SceneGlobal.Instance.ShowChangeNotice(changeData);
                    }
                    // 派发消息通知游戏更改
                    Event.Dispatch(MailEventType.RECEIVE_ATTACHMENT, new MailEvent(i));
                    break;
                }
            }
            // 角色升级提示，提示玩家更换服装
            SingletonBase<Player>.Instance.PlayerClothes.PlayLevelUpNotice();
            // The level-up notice and the achievement hint run whether or not a mail matched.
            SceneGlobal.Instance.ShowAchievementHint();

        }

        /// <summary>
        /// 领取全部附件
        /// </summary>
        void ReceiveAllAttachments(string strArg)
        {
            // 将所有邮件readed标准设置为已领取
            List<string> receiveList = JsonConvert.DeserializeObject<List<string>>(strArg);
            // Indices of matched mails are collected in reply order and sent with
            // RECEIVE_ALL_ATTACHMENTS; uids not in the local list are skipped.
            List<int> list = new List<int>();
            for (int i = 0; i < receiveList.Count; i++)
            {
                for (int j = 0; j < _mailList.Count; j++)
                {
                    if (_mailList[j].uid == receiveList[i])
                    {
                        _mailList[j].read = true;
                        list.Add(j);
                        break;
                    }
                }
            }
            // 显示邮件领取成功消息！
            SceneGlobal.Instance.ShowInfoMsg(SysMsgID.MailReceiveSuccess);
            SceneGlobal.Instance.ShowAchievementHint();
            // 派发消息通知游戏更改
            Event.Dispatch(MailEventType.RECEIVE_ALL_ATTACHMENTS, new MailEvent(list));
        }

        /// <summary>
        /// 领取失败处理，提示相关信息, 
        /// 邮件过期 邮箱满
        /// </summary> 
        void ReceiveErrorHandle(MailRpcCmd cmd, List<uint> intArgs, List<string> strArgs)
        {
            // Every entry of intArgs is treated as an error code, index 0 included, so a reply
            // carrying several codes shows one message for each.
            for (int count = 0; count < intArgs.Count; count++)
            {
                switch ((MailRpcErrno)intArgs[count])
                {
                    case MailRpcErrno.BackpackIsFull:
                        // 单封邮件
                        if (cmd == MailRpcCmd.ReceiveRply)
                        {
                            SceneGlobal.Instance.ShowInfoMsg(SysMsgID.MailCanNotReceive);
                        }
                        else
                        {
                            SceneGlobal.Instance.ShowInfoMsg(SysMsgID.MailCanNotReceiveAll);
                        }
                        break;

                    // Expiry also requests a fresh mail list, so the local list is replaced once
                    // that reply arrives.
                    case MailRpcErrno.MailExpired:
                        // 单封邮件
                        if (cmd == MailRpcCmd.ReceiveRply)
                        {
                            SceneGlobal.Instance.ShowInfoMsg(SysMsgID.MailExpiredMsg);
                        }
                        else
                        {
                            SceneGlobal.Instance.ShowInfoMsg(SysMsgID.PartOfMailsExpired);
                        }

                        // 发送请求获得新的服务器消息
                        SendMailListReq();
                        break;

                    // Any other code shows the generic failure message with the numeric code as
                    // its argument.
                    default:
                        // 通用单封邮件领取失败错误。
                        SceneGlobal.Instance.ShowInfoMsg(SysMsgID.MailReceiveFail, null, intArgs[count].ToString());
                        break;
                }
            }
            // 领取全部
            if(cmd == MailRpcCmd.ReceiveAllRply
                && strArgs != null
                && strArgs.Count > 0) {
                // When a failed claim-all reply still carries strArgs[0], those uids are handled
                // as claimed. This also shows the success message and raises
                // RECEIVE_ALL_ATTACHMENTS.
                ReceiveAllAttachments(strArgs[0]);
            }

            // 再次设置
            SceneGlobal.Instance.SetColliderEnable(false);
        }

        #endregion

        #region Send Server Request
        /// <summary>
        /// 发送邮件列表请求
        /// </summary>
        public MailRpcReq SendMailListReq()
        {
            var req = SendServerReq(MailRpcCmd.MailListReq, null, null);
            return req;
        }

        /// <summary>
        /// 发送邮件数量请求
        /// </summary>
        public MailRpcReq SendMailCountReq()
        {
            var req = SendServerReq(MailRpcCmd.MailCountReq, null, null);
            return req;
        }

        /// <summary>
        /// 发送领取附件
        /// </summary>
        public MailRpcReq SendReceiveReq(string uid)
        {
            var strArgs = new List<string>();
            strArgs.Add(uid);
            var req = SendServerReq(MailRpcCmd.ReceiveReq, null, strArgs);
            return req;
        }

        /// <summary>
        /// 发送领取全部附件
        /// </summary>
        public MailRpcReq SendReceiveAllReq()
        {
            var req = SendServerReq(MailRpcCmd.ReceiveAllReq, null, null);
            return req;
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        public MailRpcReq SendServerReq( MailRpcCmd cmd, List<uint> intArgs, List<string> strArgs)
        {
            // Creates a 7-second managed op and sends the command only when the op reports no
            // error at creation; the op is returned either way.
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MailRpcReq>(7f);
            if (req.Error == null)
                req.Execute(cmd, intArgs, strArgs);
            return req;
        }
        #endregion

        #region RPC Callback
        public void OnClientCmdReceived(MailRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            var errno = (MailRpcErrno)intArgs[0];
            // 先出错误
            if (errno != MailRpcErrno.Success)
            {
                // On failure only claim replies get handling here; failed list or count replies
                // just complete their op with an exception.
                switch (cmd)
                {
                    case MailRpcCmd.MailListRply:
                        break;

                    case MailRpcCmd.ReceiveRply:
                    case MailRpcCmd.ReceiveAllRply:
                        ReceiveErrorHandle(cmd, intArgs, strArgs);
                        break;
                }
            }
            else {
                switch (cmd)
                {
                    case MailRpcCmd.MailListRply:
                        SetMailList(strArgs[0]);
                        break;

                    case MailRpcCmd.MailCountRply:
                        // The count comes from index 1 and is set independently of MailList, so it
                        // can differ from MailList.Count until the next list reply or removal.
                        _mailCount = (int)intArgs[1]; // 更改数量。
                        Event.Dispatch(MailEventType.CHANGE_MAIL_COUNT, new MailEvent());
                        break;

                    case MailRpcCmd.ReceiveRply:
                        ReceiveAttachment(strArgs);
                        break;

                    case MailRpcCmd.ReceiveAllRply:
                        ReceiveAllAttachments(strArgs[0]);
                        break;
                }
            }

            // 处理回调
            if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<MailRpcReq>(id);
                // This runs after the handlers above, so state and events are already updated when
                // the op is marked done.
                req.Done(MailRpcReq.ToMailException(errno));
            }
        }
    
        #endregion
    } // class
} // namespace
