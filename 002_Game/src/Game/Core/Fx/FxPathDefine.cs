/*
 * Holds the particle effect folder under FilePath.ArtPath, fixed when the class initializes.
 */
namespace Game.Core.Fx
{
using FilePath = Common.FilePath;
public static class FxPathDefine
{
	#region Public Variable		
	#region Properties
	public static readonly string Root = FilePath.ArtPath + "/fx/particle";
	
	#endregion
	#endregion
}
}
