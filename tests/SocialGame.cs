using System.Collections.Generic;
using Game.Backpack;
using Game.Common;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;

namespace Tests
{
    /// <summary>
    /// A logged-in game with the design tables that the chat, mail and achievement models read, and the init level's
    /// SceneGlobal on which they show their messages. Each system message reads as the name of its SysMsgID unless a
    /// test gives it other text.
    /// </summary>
    public abstract class SocialGame : LoggedInGame
    {
        protected const int CharacterId = 2;
        protected const int CharacterIcon = 21;
        protected const int ItemPotion = 3001;
        protected const int ItemTicket = 3002;

        private SceneGlobal _global;

        /// <summary>Other text for a system message; set it before Global is first used.</summary>
        protected Dictionary<SysMsgID, string> SysMsgTexts { get; } = new Dictionary<SysMsgID, string>();

        /// <summary>The achievements the game knows; a test may add its own before Global is first used.</summary>
        protected List<AchievementDesignData> Achievements { get; } = new List<AchievementDesignData>();

        protected SceneGlobal Global
        {
            get
            {
                if (_global == null)
                {
                    DesignTables.Write(DesignFileName.DESIGN_CHARACTER, typeof(CharacterDesignTable),
                        new[] { new CharacterDesignData { id = CharacterId, fullName = "Knight", icon = CharacterIcon } });
                    DesignTables.Items(new ItemDesignData { id = ItemPotion, name = "Potion", type = (int)ItemType.Potion },
                        new ItemDesignData { id = ItemTicket, name = "Ticket", type = (int)ItemType.Potion });
                    DesignTables.Write(DesignFileName.DESIGN_ACHIEVEMENT, typeof(AchievementDesignTable), Achievements);
                    DesignTables.Load(DesignFileName.DESIGN_CHARACTER, DesignFileName.DESIGN_ACHIEVEMENT);
                    _global = GlobalScene.Build(SysMsgTexts);
                }
                return _global;
            }
        }

        protected string ShownMessage
        {
            get { return GlobalScene.ShownMessage(Global); }
        }
    }
}
