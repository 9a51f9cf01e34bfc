// Stand-in for the game's server: the Naming module (index 43), the player's one name.
using System.Text;

namespace Server
{
    public static partial class PlayerModules
    {
        private const uint NamingInvalidName = 0x10;
        private const uint NamingAlreadyNamed = 0x11;

        // Naming: RetrieveRequest 0x01 -> 0x02 [errno] [UTF-8 name, empty when unnamed];
        // SubmitRequest 0x10 [UTF-8 name] -> 0x11 [errno]. A name is given once; a blank one is refused.
        private static rpc.Rpc Naming(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x02).U32(Success).Bytes(Encoding.UTF8.GetBytes(p.Name));
                case 0x10:
                    string name = req.Strings.Count > 0 ? Encoding.UTF8.GetString(req.Strings[0]) : string.Empty;
                    uint errno = Success;
                    if (p.Name.Length > 0)
                    {
                        errno = NamingAlreadyNamed;
                    }
                    else if (name.Trim().Length == 0)
                    {
                        errno = NamingInvalidName;
                    }
                    else
                    {
                        p.Name = name;
                    }
                    return Reply(req, 0x11).U32(errno).Bytes();
                default:
                    return null;
            }
        }
    }
}
