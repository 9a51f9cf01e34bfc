/*
 * Runs an in-game command console. Commands live in a static name-to-handler table. Eval echoes
 * the input, takes the first space-separated word as the command name and passes the trimmed rest
 * to its handler. Every line, including Unity log messages, goes through Print to the OnOutput
 * listeners. A command history is browsed with GetPreviousHistory and GetNextHistory and stored in
 * PlayerPrefs as JSON. Most members are static but read settings through instance, so Awake must
 * run before Eval, Print or SaveHistory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TitanConsole
{
    public class Console : MonoBehaviour
    {
        public static Console instance;

        [SerializeField]
        public bool defaultHide = true;

        [SerializeField]
        private bool includeThreadedLogs = false;
        [SerializeField]
        private bool saveCommandHistory = true;
        [SerializeField]
        private int commandHistoryLimit = 20;

        /// <summary>
        /// Alpha has no effect, because Color2Hex writes only r, g and b.
        /// </summary>
        [SerializeField]
        private Color32 logDebugColor = new Color32(0x29, 0xFF, 0x57, 0);
        [SerializeField]
        private Color32 logWarningColor = new Color32(0xFF, 0xDE, 0x24, 0);
        [SerializeField]
        private Color32 logErrorColor = new Color32(0xF8, 0x0F, 0xFB, 0);
        [SerializeField]
        private Color32 logAssertColor = new Color32(0xFF, 0x00, 0x00, 0);
        [SerializeField]
        private Color32 logExceptionColor = new Color32(0xFF, 0x4D, 0x18, 0);
        [SerializeField]
        private Color32 logUnknownColor = new Color32(0xCC, 0xCC, 0xCC, 0);

        /// <summary>
        /// These two are not serialized, so they keep these values unless code changes them.
        /// </summary>
        private bool allowEmptyOutput = false;
        private bool newlineAfterCommandOutput = false;

        private static string MsgInvalidCommand;
        private static string MsgCommandNotFound;
        private static string LabelDebug;
        private static string LabelWarning;
        private static string LabelError;
        private static string LabelAssert;
        private static string LabelException;
        private static string LabelUnknown;

        public delegate void ConsoleListener(string line);

        public static event ConsoleListener OnOutput;

        /// <summary>
        /// Static, so registered commands outlive any Console instance and are shared between
        /// instances.
        /// </summary>
        private static Dictionary<string, ConsoleCommand> commands = new Dictionary<string, ConsoleCommand>();
        private static int commandHistoryCount { get { return commandHistory.Count; } }
        private static string commandHistoryPrefsKey = "ConsoleCommandHistory";
        private static List<string> commandHistory = new List<string>();
        /// <summary>
        /// -1 means the user has not started browsing. Otherwise it is a 1-based index into
        /// commandHistory, which is why reads subtract 1.
        /// </summary>
        private static int commandHistoryPosition = -1;
        private static bool isCommandHistoryEmpty { get { return commandHistory.Count == 0 ? true : false; } }

        private void Awake()
        {
            // Each Awake overwrites instance, so the static members use whichever Console woke
            // last.
            instance = this;

            // keep console across scene reloading
            DontDestroyOnLoad(this);

            // Labels are built here rather than in static initializers because they depend on the
            // colors set in the inspector.
            MsgInvalidCommand = Color("Invalid command", "58ACFA");
            MsgCommandNotFound = Color("Command not found", "58ACFA");

            // log labels
            LabelDebug = Color("DEBUG ", Color2Hex(logDebugColor));
            LabelWarning = Color("WARN  ", Color2Hex(logWarningColor));
            LabelError = Color("ERROR ", Color2Hex(logErrorColor));
            LabelAssert = Color("ASSERT ", Color2Hex(logAssertColor));
            LabelException = Color("EXCEPTION ", Color2Hex(logExceptionColor));
            LabelUnknown = Color("UNKNOWN ", Color2Hex(logUnknownColor));

            // register unity log callback
            if (includeThreadedLogs)
            {
                // Unity may call the threaded callback from other threads, so Print and the
                // OnOutput listeners can then run off the main thread.
                Application.RegisterLogCallbackThreaded(HandleUnityLog);
            }
            else
            {
                Application.RegisterLogCallback(HandleUnityLog);
            }

            // load commandhistory
            if (saveCommandHistory)
            {
                LoadHistory();
            }
        }

        private void OnDestroy()
        {
            // save command history
            if (saveCommandHistory)
            {
                SaveHistory();
            }
        }

        /// <summary>
        /// Errors, asserts and exceptions get the backtrace on a new line. Plain logs, warnings and
        /// unknown types carry only the message.
        /// </summary>
        private void HandleUnityLog(string logString, string backtrace, LogType logType)
        {
            StringBuilder str = null;
            switch (logType)
            {
                case LogType.Log:
                    str = new StringBuilder(LabelDebug);
                    str.Append(logString);
                    break;
                case LogType.Warning:
                    str = new StringBuilder(LabelWarning);
                    str.Append(logString);
                    break;
                case LogType.Error:
                    str = new StringBuilder(LabelError);
                    str.Append(logString);
                    str.Append("\n");
                    str.Append(backtrace);
                    break;
                case LogType.Assert:
                    str = new StringBuilder(LabelAssert);
                    str.Append(logString);
                    str.Append("\n");
                    str.Append(backtrace);
                    break;
                case LogType.Exception:
                    str = new StringBuilder(LabelException);
                    str.Append(logString);
                    str.Append("\n");
                    str.Append(backtrace);
                    break;
                default:
                    str = new StringBuilder(LabelUnknown);
                    str.Append(logString);
                    break;
            }
            Print(str.ToString());
        }

        // remove a command, shorthand for using "commands.Remove"
        public bool RemoveCommand(string command)
        {
            if (commands.ContainsKey(command))
            {
                commands.Remove(command);
                return true;
            }
            return false;
        }

        // add a custom command
        // the method gets the parameter string and returns the text to print
        public static bool AddCommand(string command, string description, Func<string, string> method, string helpText)
        {
            // Null or empty names are rejected with a warning, and re-adding an existing name
            // replaces its handler.
            if (string.IsNullOrEmpty(command))
            {
                TitanUtil.Log.Warn("command is empty, ignored");
                return false;
            }
            if (commands.ContainsKey(command))
            {
                commands.Remove(command);
            }
            var c = new ConsoleCommand(description, method, helpText);
            commands.Add(command, c);
            return true;
        }

        // execute a command and add it to the history if needed
        public static string Eval(string command)
        {
            string result = string.Empty;

            // echo input to the console output
            Print("> " + Color(command, "AADDFF"));

            if (string.IsNullOrEmpty(command))
            {
                result = MsgInvalidCommand;
                return Print(result);
            }

            // Splitting on single spaces means a leading space makes the first token empty, and
            // the lookup then fails. For example, "give  gold 5" gives root "give" and parameters
            // "gold 5".
            string[] tokens = command.Split(' ');
            string root = tokens[0];

            // invalid command
            if (!commands.ContainsKey(root))
            {
                result = MsgCommandNotFound;
                return Print(result);
            }

            // execute the command
            string paramstr = ExtractParameters(command, root);

            try
            {
                // A handler exception does not propagate; its message, prefixed by the exception
                // label, becomes the output.
                result = commands[root].method(paramstr);
            }
            catch (Exception exc)
            {
                result = LabelException + exc.Message;
            };

            if (instance.newlineAfterCommandOutput)
            {
                result += "\n";
            }
            // Returns what was printed. An empty handler result reaches no listener unless
            // allowEmptyOutput is set.
            return Print(result);
        }

        public static void resetHistoryPosition()
        {
            commandHistoryPosition = -1;
        }

        // a fancy command history system similar to that of Terminal.app on Mac OS X
        public static string GetPreviousHistory()
        {
            // With 3 entries, successive calls return entry 3, then 2, then 1, then wrap back to
            // 3.
            if (isCommandHistoryEmpty)
                return string.Empty;

            if (commandHistoryPosition < 0) // user haven't get the history yet, give him last one
                commandHistoryPosition = commandHistoryCount;
            else
            {
                commandHistoryPosition--;
                if (commandHistoryPosition < 1) // reached oldest history, roll back to the last
                    commandHistoryPosition = commandHistoryCount;
            }
            return commandHistory[commandHistoryPosition - 1];
        }

        public static string GetNextHistory()
        {
            // Browsing from the start returns the oldest entry first. With 3 entries, calls return
            // 1, 2, 3 and then wrap to 1.
            if (isCommandHistoryEmpty)
                return string.Empty;

            if (commandHistoryPosition < 0) // user haven't get the history yet, give him first one
                commandHistoryPosition = 1;
            else
            {
                commandHistoryPosition++;
                if (commandHistoryPosition > commandHistoryCount) // reached most recent history, roll back to the first
                    commandHistoryPosition = 1;
            }
            return commandHistory[commandHistoryPosition - 1];
        }

        public static void AddHistory(string cmd)
        {
            if (string.IsNullOrEmpty(cmd))
                return;

            // Only a repeat of the newest entry is skipped, so "a", "b", "a" are all kept while
            // "a", "a" keeps one. The list is not capped here; the limit is applied only in
            // SaveHistory.
            if (isCommandHistoryEmpty || commandHistory[commandHistoryCount - 1] != cmd)
                commandHistory.Add(cmd);

            // each time we eval a new command, history position is reseted
            resetHistoryPosition();
        }

        public static void LoadHistory()
        {
            // Replaces the in-memory history only when the stored JSON parses. A missing key
            // leaves the history unchanged.
            string data = PlayerPrefs.GetString(commandHistoryPrefsKey, string.Empty);
            if (string.IsNullOrEmpty(data))
                return;

            List<string> lines = null;
            try
            {
                lines = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(data);
            }
            catch (Newtonsoft.Json.JsonSerializationException e)
            {
                TitanUtil.Log.Warn("history deserialize error: {0}", e.Message);
                return;
            }

            commandHistory.Clear();
            commandHistory.AddRange(lines);
        }

        public static void SaveHistory()
        {
            // Keeps only the newest entries in memory as well as in storage. For example, with
            // limit 20 and 25 entries, the oldest 5 are removed.
            if (commandHistoryCount > instance.commandHistoryLimit)
                commandHistory.RemoveRange(0, commandHistoryCount - instance.commandHistoryLimit);

            string data = string.Empty;
            try
            {
                data = Newtonsoft.Json.JsonConvert.SerializeObject(commandHistory);
            }
            catch (Newtonsoft.Json.JsonSerializationException e)
            {
                TitanUtil.Log.Warn("history serialize error: {0}", e.Message);
                return;
            }
            PlayerPrefs.SetString(commandHistoryPrefsKey, data);
        }

        private static string ExtractParameters(string command, string root)
        {
            // When command is longer than root, the character right after root is taken to be the
            // separating space and skipped, and the rest is trimmed.
            string paramstr = (command.Length > root.Length) ? command.Substring(root.Length + 1, command.Length - (root.Length + 1)) : string.Empty;
            return paramstr.Trim();
        }

        public static string Color(string text, string colorCode)
        {
            StringBuilder sb = new StringBuilder();
            // Produces NGUI color markup, for example Color("hi", "FF0000") gives "[FF0000]hi[-]".
            sb.Append("[").Append(colorCode).Append("]");
            sb.Append(text);
            sb.Append("[-]");

            return sb.ToString();
        }

        private static string Color2Hex(Color32 color)
        {
            // For example, (0x29, 0xFF, 0x57) gives "29FF57".
            string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
            return hex;
        }

        private static string SendOutputToListeners(string output)
        {
            if (OnOutput != null)
            {
                OnOutput(output);
            }
            return output;
        }

        public static string Print(string text)
        {
            // Null returns empty, and an empty string is dropped unless allowEmptyOutput is set.
            // Otherwise the text goes to every OnOutput subscriber and is returned.
            if (text == null) return string.Empty;

            if (!instance.allowEmptyOutput && text == string.Empty)
                return string.Empty;

            SendOutputToListeners(text);
            return text;
        }

        public static string print(string text)
        {
            return Print(text);
        }
    }
}
