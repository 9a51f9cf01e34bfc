using Game.Core.Common;
using Game.Play;

namespace Game.Avg
{
    /// <summary>
    /// Fills the game's own data into design texts shown in avg scenes.
    /// </summary>
    public static class TextHandler
    {
        /// <summary>
        /// Stands for the player's name in a text; written in the "[val]" form UIDynamicBar fills.
        /// </summary>
        private const string PLAYER_NAME = "[name]";

        /// <summary>
        /// A null or empty text, or one without the token, is returned as it is.
        /// </summary>
        public static string CombineTextWithGameData(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.Contains(PLAYER_NAME))
            {
                return text;
            }
            return text.Replace(PLAYER_NAME, SingletonBase<Player>.Instance.PlayerNaming.GetName());
        }
    }
}
