// Stand-in for the game's server: the Gm module (index 31), the console's game-master commands.
using System;
using System.Collections.Generic;
using System.Text;

namespace Server
{
    public static partial class PlayerModules
    {
        // Gm (no cmd or id): [command] [args] -> [success] [output]. The one command the stand-in knows is
        // "mail <item> [amount]", which sends the player a mail with that attachment; any other fails.
        private static rpc.Rpc Gm(PlayerState p, Request req)
        {
            string command = req.Strings.Count > 0 ? Encoding.ASCII.GetString(req.Strings[0]) : string.Empty;
            List<byte[]> args = req.Rpc.@string.Count > 1 ? req.Rpc.@string[1].args : new List<byte[]>();
            if (command != "mail")
            {
                return GmReply(0, "unknown command '" + command + "'");
            }
            uint item, amount = 1;
            if (args.Count == 0 || !uint.TryParse(Encoding.ASCII.GetString(args[0]), out item)
                || (args.Count > 1 && !uint.TryParse(Encoding.ASCII.GetString(args[1]), out amount)))
            {
                return GmReply(0, "usage: mail <item> [amount]");
            }
            ServerMail mail = new ServerMail { Uid = "gm" + Guid.NewGuid().ToString("N").Substring(0, 8), ItemId = item, Amount = amount };
            p.Mails.Add(mail);
            return GmReply(1, "mail " + mail.Uid + " sent");
        }

        private static rpc.Rpc GmReply(uint success, string output)
        {
            return new rpc.Rpc { index = 32 }.U32(success).Str(output);
        }
    }
}
