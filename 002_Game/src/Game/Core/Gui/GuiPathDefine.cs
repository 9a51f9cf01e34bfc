/*
 * Builds GUI asset directory paths by appending fixed segments to FilePath.GuiPath or to one
 * another. Each path is recomputed on every read, so it follows the current GuiPath.
 */
namespace Game.Core.Gui
{
    using Game.Core.Common;

    public class GuiPathDefine
    {
        public static string ATLASROOT
        {
            get
            {
                return string.Format("{0}/atlases/single_atlases", FilePath.GuiPath);
            }
        }

        /// <summary>
        /// Example: with a GuiPath of gui, BGROOT is gui/atlases/single_atlases/bg, CGROOT ends in
        /// /cg and ICONROOT ends in /icon.
        /// </summary>
        public static string BGROOT
        {
            get
            {
                return string.Format("{0}/bg", GuiPathDefine.ATLASROOT);
            }
        }

        public static string CGROOT
        {
            get
            {
                return string.Format("{0}/cg", GuiPathDefine.ATLASROOT);
            }
        }

        public static string ICONROOT
        {
            get
            {
                return string.Format("{0}/icon", GuiPathDefine.ATLASROOT);
            }
        }

        /// <summary>
        /// Source paths branch from gui_source, apart from the atlas tree; with the same GuiPath,
        /// BGSOURCEROOT is gui/gui_source/background.
        /// </summary>
        public static string GUISOURCEROOT
        {
            get
            {
                return string.Format("{0}/gui_source", FilePath.GuiPath);
            }
        }

        public static string BGSOURCEROOT
        {
            get
            {
                return string.Format("{0}/background", GuiPathDefine.GUISOURCEROOT);
            }
        }

        public static string ICONSOURCEROOT
        {
            get
            {
                return string.Format("{0}/icon", GuiPathDefine.GUISOURCEROOT);
            }
        }

        public static string PANELROOT
        {
            get
            {
                return string.Format("{0}/ngui_prefabs/panels", FilePath.GuiPath);
            }
        }
    }
}
