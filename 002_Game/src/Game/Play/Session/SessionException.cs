/*
 * Maps a session error number to its message text for the base exception class. The numbers fall
 * in three groups: 1 to 5 for the game session, 16 to 19 for the connection and 32 to 38 for
 * login. Any other number yields an empty string.
 */
namespace Game.Play.Session
{
	public sealed class SessionException : Game.Core.Common.ExceptionBase
	{
		public SessionException(int no, params object[] args) : base(no, args)
		{ }

		/// <summary>
		/// Convert to message
		/// </summary>
		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
				case 1: return "Session operation timeout";
				case 2: return string.Format("Session operation error: {0}", args[0]);
				case 3: return "Game session already establishing";
				case 4: return "Game session already established";
				case 5: return "Game session already disconnected";
				case 16: return "Already connecting";
				case 17: return "Already connected";
				case 18: return "Connect timeout";
				// Expects two arguments, a code shown as four hex digits and a text, so 31 and
				// "refused" give "Connect error: (0x001F) refused".
				case 19: return string.Format("Connect error: (0x{0:X4}) {1}", args[0], args[1]);
				case 32: return "Not connected yet";
				case 33: return "Already logging in";
				case 34: return "Already logged in";
				case 35: return "Login timeout";
				case 36: return "Login limit reached";
				case 37: return "Login authentication failed";
				case 38: return string.Format("Login error: (0x{0:X4})", args[0]);
			}
			return string.Empty;
		}

	}
}
