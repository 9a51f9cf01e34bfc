/*
 * Picks an expression, voice and dialogue id for one character from the HInterActiveDesignTable.
 * LoadCharShowTable gathers that character's rows into CharShowDataModel entries, with up to three
 * face, voice and dialogue triples per row. It then sorts the entries by value, highest first.
 * GetShowData walks that list by term and condition and returns a random triple from the first
 * matching row. Before LoadCharShowTable has run, or when no row matches, GetShowData returns
 * null.
 */
using System;
using System.Collections.Generic;
using Game.Form.Row;
using Game.Form.Table;
using Game.Core.Common;
using Game.Core.Form;
using UnityEngine;
namespace Game.Interaction
{
    public class CharShowData
    {
        private Game.Form.Table.HInterActiveDesignTable _homeDesignTable;
        private int _charNum;

        private CharShowDataModel _charShowData;
        private List<CharShowDataModel> _charShowDataList;

        private const int FRIENDLY = 1;
        private const int TIRED = 2;

        public CharShowData()
        {
            GetDesign();
        }

        public void LoadCharShowTable(int charNum)
        {
            _charNum = charNum;
            // Every id in the table is scanned, and rows for other characters are skipped.
            int[] HIntarActiveIdArray = _homeDesignTable.GetAllID();

            _charShowDataList = new List<CharShowDataModel>();
            // CharShowDataModel is a struct and each row gets new lists, so every Add stores its
            // own copy of that row's values.
            _charShowData = new CharShowDataModel();
            foreach (int homeInterActiveId in HIntarActiveIdArray)
            {
                Game.Form.Row.HInterActiveDesignData currentData = _homeDesignTable.GetDesignData(homeInterActiveId);

                if (currentData.char_id == _charNum)
                {
                    _charShowData.term = currentData.term;
                    _charShowData.condition = currentData.condition;
                    _charShowData.value = currentData.value;
                    _charShowData.emotions = new List<int>();
                    _charShowData.voices = new List<int>();
                    _charShowData.dialogues = new List<int>();
                    // A face id of 0 marks an empty slot, and that slot's voice and dialogue are
                    // dropped with it. This keeps the three lists the same length and aligned by
                    // index.
                    if (currentData.char_face1 != 0)
                    {
                        _charShowData.emotions.Add(currentData.char_face1);
                        _charShowData.voices.Add(currentData.char_voice1);
                        _charShowData.dialogues.Add(currentData.char_dialogue1);
                    }
                    if (currentData.char_face2 != 0)
                    {
                        _charShowData.emotions.Add(currentData.char_face2);
                        _charShowData.voices.Add(currentData.char_voice2);
                        _charShowData.dialogues.Add(currentData.char_dialogue2);
                    }
                    if (currentData.char_face3 != 0)
                    {
                        _charShowData.emotions.Add(currentData.char_face3);
                        _charShowData.voices.Add(currentData.char_voice3);
                        _charShowData.dialogues.Add(currentData.char_dialogue3);
                    }
                    _charShowDataList.Add(_charShowData);
                }
            }
            // Sorting ascending and then reversing puts the highest value first, so threshold
            // checks reach the largest value that is met. For example, relationship rows with
            // values 80, 50 and 0 and a relationship of 60 select the 50 row.
            _charShowDataList.Sort((x, y) => Comparer<int>.Default.Compare(x.value, y.value));
            _charShowDataList.Reverse();
        }

        public Dictionary<string, int> GetShowData(int type, int relationship, int fatigue)
        {
            Dictionary<string, int> _dictionary = new Dictionary<string, int>();
            if (_charShowDataList == null)
            {
                return null;
            }
            // Type 3 matches term-3 rows whose condition equals the current local hour on a
            // 12-hour clock. 00:xx and 12:xx both give 12, and 15:xx gives 3.
            if (type == 3)
            {
                DateTime nowtime = System.DateTime.Now;
                int hour = nowtime.Hour % 12;
                if (hour == 0)
                {
                    hour = 12;
                }
                foreach (CharShowDataModel sh in _charShowDataList)
                {
                    if (sh.term == 3 && sh.condition == hour)
                    {
                        GetConditionResult(sh, _dictionary);
                        return _dictionary;
                    }
                }
            }
            else
            {
                //type 指不同page 0 column為無條件為default 1 column為信任度 2 column為疲勞度
                foreach (CharShowDataModel sh in _charShowDataList)
                {
                    // In this pass a term match with condition 0 returns at once, and a
                    // condition-2 row returns once fatigue reaches its value, in list order.
                    // Condition-1 (relationship) rows are tried only in the second loop, when no
                    // condition 0 or 2 row of this term matched.
                    if (sh.term == type && sh.condition == 0)
                    {
                        GetConditionResult(sh, _dictionary);
                        return _dictionary;
                    }
                    else if (sh.term == type && sh.condition == 2 && fatigue >= sh.value)
                    {
                        GetConditionResult(sh, _dictionary);
                        return _dictionary;
                    }
                }
                foreach (CharShowDataModel sh in _charShowDataList)
                {
                    if (sh.term == type && sh.condition == 1 && relationship >= sh.value)
                    {
                        GetConditionResult(sh, _dictionary);
                        return _dictionary;
                    }
                }


            }
            // Also reached for type 3 when no row has the current hour.
            return null;
        }
		/// <summary>
		/// Returns the internal list itself, which is null before LoadCharShowTable.
		/// </summary>
		public List<CharShowDataModel> GetCharShowList()
		{
			return _charShowDataList;
		}
        private void GetDesign()
        {
            _homeDesignTable = DesignTableManager.Instance.GetDesignTable<HInterActiveDesignTable>();
        }

        /// <summary>
        /// A row without faces leaves the dictionary empty, so GetShowData returns an empty
        /// dictionary rather than null. Otherwise one index is drawn (the int Random.Range excludes
        /// its maximum) and used for all three lists, so face, voice and dialogue come from the
        /// same slot.
        /// </summary>
        private void GetConditionResult(CharShowDataModel sh, Dictionary<string, int> _dictionary)
        {
            if (sh.emotions.Count == 0)
            {
                return;
            }
            int resultInt = UnityEngine.Random.Range(0, sh.emotions.Count);
            _dictionary.Add("face", sh.emotions[resultInt]);
            _dictionary.Add("voice", sh.voices[resultInt]);
            _dictionary.Add("dialogue", sh.dialogues[resultInt]);
        }
    }
}
