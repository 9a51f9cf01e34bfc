/*
 * Fixed relative folder names for each category of game data, exposed as read-only static
 * properties that return literal strings.
 */
namespace Game.Core.Common
{
	public class FilePath
	{
        public static string ArtPath { get { return "art";} }   // 渲染数据光源、模型、材质、动画、贴图、UI图片、预制块
        public static string AudioPath { get { return "audio"; } } // 音频数据背景音乐、音效
        public static string ConfPath { get { return "conf"; } } // 配置表数据根据需求定制
        public static string DataPath { get { return "data"; } } // 程序数据根据需求定制
        public static string DesignPath { get { return "design"; } } // 策划数据根据需求定制
        public static string GuiPath { get { return "ngui"; } } // ui prefab
        public static string StaticPath { get { return "static"; } } // 静态化生成数据
	}
}
