/*
 * Forwards server education commands to PlayerEdu: p1 becomes the command, p2 the op id, p3 the
 * JSON.
 */
using Game.Core.Common;
using Game.Form.Row;
using Game.Form.Table;

namespace SolbeNix
{
	public sealed class PlayerEducationClientCmd : PlayerEducationClientCmdRT
	{
		protected override void Invoke(uint p1, ulong p2, string p3)
		{
			SingletonBase<Game.Play.Player>.Instance.PlayerEdu.OnClientCmdReceived((Game.Play.Edu.EduRpcCmd)p1, p2, p3);
		}
	}
}
