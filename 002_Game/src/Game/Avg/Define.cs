/*
 * Path templates built once from the project's data and GUI roots. The doubled braces leave a {0}
 * placeholder for a second format call, and FullAvgstagePath uses it for both folder and file
 * name.
 */
namespace Game.Avg
{
    using Game.Core.Common;

    public static class Define
    {
        public static readonly string FullAvgstagePath = string.Format("Assets/Game/{0}/avgscene_data/{{0}}/{{0}}.asset", FilePath.DataPath);
        public static readonly string AvgstagePath = string.Format("{0}/avgscene_data/{{0}}", FilePath.DataPath);
        public static readonly string BgPath = string.Format("{0}/atlases/single_atlases/", FilePath.GuiPath);
    }
}
