/*
 * Gives the design data folders under FilePath.DesignPath, such as DesignPath/json_pack,
 * recomputed on every read.
 */
namespace Game.Core.Form
{
using FilePath = Common.FilePath;

public class FormPathDefine
{
	#region Public Function
	
	public FormPathDefine()
	{
		
	}
	public static string JSONROOT
    {
        get { return string.Format("{0}/json_output", FilePath.DesignPath); }
    }

    public static string JSONPACKROOT
    {
        get { return string.Format("{0}/json_pack", FilePath.DesignPath); }
    }
	
	#endregion
}
}
