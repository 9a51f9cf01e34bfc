/*
 * Sealed subclass that adds nothing, so the inherited warning-only Invoke still runs.
 */
namespace SolbeNix
{
	public sealed class PlayerCharCardsServerCmd : PlayerCharCardsServerCmdRT
	{
    	public   PlayerCharCardsServerCmd()
    	{
    	}
	}
}
