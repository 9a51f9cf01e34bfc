using System;
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;

namespace Tests
{
    /// <summary>
    /// A logged-in game with its own data folder, the design tables that the chat, mail and achievement models
    /// read, and the init level's SceneGlobal on which they show their messages. Each system message reads as the
    /// name of its SysMsgID unless a test gives it other text.
    /// </summary>
    public abstract class SocialGame : LoggedInGame
    {
        protected const int CharacterId = 2;
        protected const int CharacterIcon = 21;
        protected const int ItemPotion = 3001;
        protected const int ItemTicket = 3002;

        private SceneGlobal _global;

        protected SocialGame()
        {
            DesignTables.UseFreshDataPath();
            SysMsgTexts = Enum.GetValues(typeof(SysMsgID)).Cast<SysMsgID>().Distinct()
                .ToDictionary(id => id, id => id.ToString());
        }

        public override void Dispose()
        {
            base.Dispose();
            DesignTables.Forget();
        }

        /// <summary>Text by system message; change it before Global is first used.</summary>
        protected Dictionary<SysMsgID, string> SysMsgTexts { get; }

        protected SceneGlobal Global
        {
            get
            {
                if (_global == null)
                {
                    WriteTables();
                    DesignTables.Load(DesignFileName.DESIGN_SYSMSG, DesignFileName.DESIGN_CHARACTER,
                        DesignFileName.DESIGN_ITEM, DesignFileName.DESIGN_ACHIEVEMENT);
                    _global = GlobalScene.Build();
                    Until(() => _global.IsReady, "SceneGlobal");
                }
                return _global;
            }
        }

        /// <summary>The achievements the game knows; a test may add its own before Global is first used.</summary>
        protected List<AchievementDesignData> Achievements { get; } = new List<AchievementDesignData>();

        protected string ShownMessage
        {
            get { return GlobalScene.ShownMessage(Global); }
        }

        private void WriteTables()
        {
            DesignTables.Write(DesignFileName.DESIGN_SYSMSG, typeof(SysMsgDesignTable),
                SysMsgTexts.Select(t => new SysMsgDesignData { id = (int)t.Key, text = t.Value }));
            DesignTables.Write(DesignFileName.DESIGN_CHARACTER, typeof(CharacterDesignTable),
                new[] { new CharacterDesignData { id = CharacterId, fullName = "Knight", icon = CharacterIcon } });
            DesignTables.Write(DesignFileName.DESIGN_ITEM, typeof(ItemDesignTable), new[]
            {
                new ItemDesignData { id = ItemPotion, name = "Potion" },
                new ItemDesignData { id = ItemTicket, name = "Ticket" },
            });
            DesignTables.Write(DesignFileName.DESIGN_ACHIEVEMENT, typeof(AchievementDesignTable), Achievements);
        }
    }
}
