/*
 * Connects the console to the server's GM commands. The handler registered under "/" sends the
 * first word of its input as the command and the rest as arguments. The server's answer is printed
 * back to the console, white when success is nonzero and red when it is zero.
 */
using System.Collections.Generic;
using Game.Core.Common;
using Game.Play;
using TitanConsole;
using UnityEngine;

namespace Game.Play.Gm
{
    public sealed class PlayerGm
    {
        public PlayerGm()
        {
            TitanConsole.Console.AddCommand("/", string.Empty, GmCmdHandler, string.Empty);
        }

        private string GmCmdHandler(string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                // Splits on single spaces, so "additem 5 10" becomes cmd "additem" with args "5"
                // and "10". Double spaces yield empty arguments.
                var args = new List<string>(input.Split(' '));
                var cmd = args[0];
                args.RemoveAt(0);

                SendPlayerGmCmd(cmd, args);
            }

            return null;
        }

        private void SendPlayerGmCmd(string cmd, List<string> args)
        {
            SolbeNix.ServerRpc.PlayerGmServerCmd(cmd, args);
        }

        public void OnClientCmdReceived(uint success, string output)
        {
            if (!string.IsNullOrEmpty(output))
            {
                var color = success != 0 ? "FFFFFF" : "FF0000";
                output = TitanConsole.Console.Color(output, color);
                TitanConsole.Console.Print(output);
            }
        }
    }
}
