/*
 * Loading tips table read from the "loading_tips" file, with random tip selection.
 * GetRandomIdNonRepeat remembers the last id it returned and draws again until the new id differs.
 * If the table holds only one id, that id is returned again.
 */
using System;
using UnityEngine;
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// Loadingтњ┐жЪ│У«ЙУ«АУАе
            /// </summary>
            public class LoadingTipsDesignTable : DesignTable<LoadingTipsDesignData>
            {
                public LoadingTipsDesignTable()
                {
                    fileName = "loading_tips";
                }

                public string GetRandomTips()
                {
                    int id = GetRandomId();
                    LoadingTipsDesignData data = GetDesignData(id);
                    return data.tips;
                }

                /// <summary>
                /// Starts at 0, so the first non-repeat pick avoids only id 0.
                /// </summary>
                private int _nonRepeatRandomId;

                public string GetRandomTipsNonRepeat()
                {
                    int id = GetRandomIdNonRepeat();
                    LoadingTipsDesignData data = GetDesignData(id);
                    return data.tips;
                }

                public int GetRandomId()
                {
                    int[] idList = GetAllID();
                    // Range with int bounds excludes the upper bound, so the index runs from 0 to
                    // Length - 1.
                    int index = UnityEngine.Random.Range(0, idList.Length);
                    return idList[index];
                }

                public int GetRandomIdNonRepeat()
                {
                    int id = GetRandomId();
                    // With a single id, the length check ends the loop, so that id repeats instead
                    // of looping forever.
                    while (id == _nonRepeatRandomId && GetAllID().Length > 1)
                    {
                        id = GetRandomId();
                    }
                    _nonRepeatRandomId = id;
                    return id;
                }
            }
        }
    }
}
