// Stand-in for the game's server: the Mail module (index 37), mails with one item attachment each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public sealed class ServerMail
    {
        public string Uid;
        public uint Format = 1;
        public string Content = string.Empty;
        /// <summary>Unix seconds when it was sent.</summary>
        public long Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public uint ItemId;
        public uint Amount;
        /// <summary>The backpack the item goes to (BackpackType; 3 is ElseItem).</summary>
        public int BackpackType = 3;
    }

    public sealed partial class PlayerState
    {
        /// <summary>The mailbox; a mail goes once its attachment is received.</summary>
        public List<ServerMail> Mails = new List<ServerMail>();
    }

    public static partial class PlayerModules
    {
        /// <summary>Mails are kept 14 days.</summary>
        private const long MailValidSeconds = 1209600;
        private const uint MailBackpackIsFull = 0x11;
        private const uint MailExpired = 0x12;
        private const uint MailDoesntExist = 0x13;

        // Mail: MailListReq 1 -> 2 [errno] [JSON list of {"1": format, "2": uid, "3": content, "4": unix seconds,
        // "5": [{"6": item, "7": amount}]}]; ReceiveReq 3 [uid] -> 4 [errno] [uid]; ReceiveAllReq 5 -> 6
        // [errno, ...] ["[uids received]"]; MailCountReq 7 -> 8 [errno, count]. An expired mail (older than
        // 14 days) gives 0x12 and is dropped, a missing one 0x13, one whose backpack is full 0x11; receive-all lists
        // one errno per refused mail.
        private static rpc.Rpc Mail(PlayerState p, Request req)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            switch (req.Cmd)
            {
                case 1:
                    p.Mails.RemoveAll(m => now - m.Timestamp > MailValidSeconds);
                    JsonArray list = new JsonArray();
                    foreach (ServerMail m in p.Mails)
                    {
                        JsonArray attachments = new JsonArray();
                        if (m.ItemId != 0)
                        {
                            attachments.Add(new JsonObject { ["6"] = m.ItemId, ["7"] = m.Amount });
                        }
                        list.Add(new JsonObject
                        {
                            ["1"] = m.Format, ["2"] = m.Uid, ["3"] = m.Content, ["4"] = m.Timestamp, ["5"] = attachments,
                        });
                    }
                    return Reply(req, 2).U32(Success).Str(list.ToJsonString());
                case 3:
                    string uid = req.Strings.Count > 0 ? System.Text.Encoding.ASCII.GetString(req.Strings[0]) : string.Empty;
                    ServerMail mail = p.Mails.FirstOrDefault(m => m.Uid == uid);
                    uint errno = mail == null ? MailDoesntExist : ReceiveMail(p, mail, now);
                    return Reply(req, 4).U32(errno).Str(uid);
                case 5:
                    List<uint> errnos = new List<uint>();
                    JsonArray received = new JsonArray();
                    foreach (ServerMail m in p.Mails.ToList())
                    {
                        uint e = ReceiveMail(p, m, now);
                        if (e == Success)
                        {
                            received.Add(m.Uid);
                        }
                        else
                        {
                            errnos.Add(e);
                        }
                    }
                    return Reply(req, 6).U32(errnos.Count > 0 ? errnos.ToArray() : new[] { Success }).Str(received.ToJsonString());
                case 7:
                    p.Mails.RemoveAll(m => now - m.Timestamp > MailValidSeconds);
                    return Reply(req, 8).U32(Success, (uint)p.Mails.Count).Str();
                default:
                    return null;
            }
        }

        /// <summary>Puts the attachment in the backpack (pushed as a backpack change) and removes the mail; an expired
        /// mail is dropped, and one whose backpack is full stays.</summary>
        private static uint ReceiveMail(PlayerState p, ServerMail mail, long now)
        {
            if (now - mail.Timestamp > MailValidSeconds)
            {
                p.Mails.Remove(mail);
                return MailExpired;
            }
            if (mail.ItemId != 0 && GiveItemPushed(p, mail.BackpackType, new BackpackItem { Iid = mail.ItemId, Amount = mail.Amount }) == 0)
            {
                return MailBackpackIsFull;
            }
            p.Mails.Remove(mail);
            return Success;
        }
    }
}
