/*
 * Looks up dialogue and voice ids for a character using a battle-aid item. The item id is first
 * turned into an assist id through ItemBattleAidDesignTable.GetIdByItem. That assist id and the
 * character id then index one of two nested maps (character, then assist), each built lazily from
 * designMap on first use. A pair with no row gives 0.
 */
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Row;
using System.Collections.Generic;

namespace Game.Form.Table
{
    public class AssistDialogueDesignTable : DesignTable<AssistDialogueDesignData>
    {
        /// <summary>
        /// Maps a character id to a map of assist id to dialogue id. It is null until the first
        /// GetDialogueId call.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> _dialogueData;
        /// <summary>
        /// Same shape as _dialogueData but holds voice ids. It is built separately, on the first
        /// GetVoiceId call.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> _voiceData;

        public AssistDialogueDesignTable()
        {
            this.fileName = "assist_dialogue";
        }

        public int GetDialogueId(int charId, int itemId)
        {
            ItemBattleAidDesignTable itemAssistTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemBattleAidDesignTable>();
            // An item with no item row gives assist id 0, so the lookup then matches only rows
            // whose assist is 0.
            int id = itemAssistTable.GetIdByItem(itemId);

            if (_dialogueData == null) InitDialogueData();

            if (_dialogueData.ContainsKey(charId)
                && _dialogueData[charId].ContainsKey(id))
            {
                return _dialogueData[charId][id];
            }
            return 0;
        }

        public int GetVoiceId(int charId, int itemId)
        {
            ItemBattleAidDesignTable itemAssistTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemBattleAidDesignTable>();
            int id = itemAssistTable.GetIdByItem(itemId);

            if (_voiceData == null) InitVoiceData();

            if (_voiceData.ContainsKey(charId)
                && _voiceData[charId].ContainsKey(id))
            {
                return _voiceData[charId][id];
            }
            return 0;
        }

        private void InitDialogueData()
        {
            // Assigned before the designMap check, so a missing map still leaves an empty lookup
            // and the caller's ContainsKey never runs on null.
            _dialogueData = new Dictionary<int, Dictionary<int, int>>();

            if (this.designMap == null) return;

            // Example: the rows (chara 3, assist 12, dialogue 40) and (chara 3, assist 15,
            // dialogue 41) give _dialogueData[3] = {12: 40, 15: 41}.
            foreach (int id in this.designMap.Keys)
            {
                AssistDialogueDesignData data = this.designMap[id] as AssistDialogueDesignData;
                if (_dialogueData.ContainsKey(data.chara))
                {
                    // Dictionary.Add throws if two rows share a character and assist pair, so each
                    // pair must be unique.
                    _dialogueData[data.chara].Add(data.assist, data.dialogue);
                }
                else
                {
                    Dictionary<int, int> val = new Dictionary<int, int>();
                    val.Add(data.assist, data.dialogue);
                    _dialogueData.Add(data.chara, val);
                }
            }
        }

        private void InitVoiceData()
        {
            // Assigned before the designMap check for the same reason as in InitDialogueData.
            _voiceData = new Dictionary<int, Dictionary<int, int>>();

            if (this.designMap == null) return;

            foreach (int id in this.designMap.Keys)
            {
                AssistDialogueDesignData data = this.designMap[id] as AssistDialogueDesignData;
                if (_voiceData.ContainsKey(data.chara))
                {
                    // Same uniqueness rule as the dialogue map: a repeated character and assist
                    // pair makes Add throw.
                    _voiceData[data.chara].Add(data.assist, data.voice);
                }
                else
                {
                    Dictionary<int, int> val = new Dictionary<int, int>();
                    val.Add(data.assist, data.voice);
                    _voiceData.Add(data.chara, val);
                }
            }
        }
    }
}
