// Stand-in for the game's servers: starts them on 127.0.0.1 and keeps running.
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        /// <summary>Arguments: the game server's port (default GameServer.DefaultPort), the web server's port (default WebServer.DefaultPort),
        /// the folder the web server serves under /patch/ (default none).</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : GameServer.DefaultPort;
            GameServer game = new GameServer();
            Console.WriteLine("game server on 127.0.0.1:{0}", game.Start(port));
            WebServer web = new WebServer { Game = game, GameServerPort = port, PatchDirectory = args.Length > 2 ? args[2] : null };
            web.Start(args.Length > 1 ? int.Parse(args[1]) : WebServer.DefaultPort);
            Console.WriteLine("web server on {0}", web.Root);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
