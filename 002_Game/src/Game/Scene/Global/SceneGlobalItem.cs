/*
 * Turns a server JSON array of consume actions into notices the UI can play, then acts on them.
 * ConvertConsumeActions merges all actions into one. Item and attribute changes are concatenated,
 * quotas added, round_end kept if any action sets it, and backpack extension ranges widened. It
 * then builds up to two change notices, shows a backpack-extend message at once if any extension
 * occurred, and wraps the result. The two Execute methods play the notices and switch to the
 * finale scene when the round has ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Gui.Panel;
using Newtonsoft.Json;
using TitanUtil;
using UnityEngine;

namespace Game.Scene.Global
{
    public sealed class SceneGlobalItem : IDisposable
    {
        #region Public Method

        public class ConsumeActions
        {
            public ConsumeActions(List<ChangeNoticeData> noticeData, bool roundEnd)
            {
                // NoticeData is null rather than empty when there is nothing to show.
                NoticeData = noticeData;
                RoundEnd = roundEnd;
            }

            public List<ChangeNoticeData> NoticeData { get; private set; }
            public bool RoundEnd { get; private set; }
        }

        public ConsumeActions ConvertConsumeActions(string actionsJson)
        {
            List<ConsumeAction> actions = null;
            try
            {
                // Malformed JSON is logged and returns null, as does a null or empty array, so
                // callers must handle a null result.
                actions = JsonConvert.DeserializeObject<List<ConsumeAction>>(actionsJson);
            }
            catch (Exception err)
            {
                Log.Error(err.ToString());
                return null;
            }

            if (actions == null || actions.Count == 0)
                return null;

            var dicAttrs = new ConsumeAction
            {
                items = new List<ConsumeActionItem>(),
                attrs = new List<ConsumeActionItem>(),
                backpack_extend = new List<int>()
            };

            for (var i = 0; i < actions.Count; ++i)
            {
                var action = actions[i];

                if (action.items != null)
                    dicAttrs.items.AddRange(action.items);

                if (action.attrs != null)
                    dicAttrs.attrs.AddRange(action.attrs);

                // Only positive quotas are added, and zero or negative ones are ignored.
                if (action.schedule_quota > 0)
                    dicAttrs.schedule_quota += action.schedule_quota;

                if (action.round_end)
                    dicAttrs.round_end = action.round_end;

                if (action.backpack_extend != null)
                {
                    if (dicAttrs.backpack_extend.Count == 0)
                    {
                        dicAttrs.backpack_extend.AddRange(action.backpack_extend);
                    }
                    else
                    {
                        // Ranges merge by the smallest before and the largest after, so [20,30]
                        // then [30,40] becomes [20,40]. Indexes 0 and 1 are read, so each list
                        // needs both entries.
                        dicAttrs.backpack_extend[0] = Mathf.Min(dicAttrs.backpack_extend[0], action.backpack_extend[0]);
                        dicAttrs.backpack_extend[1] = Mathf.Max(dicAttrs.backpack_extend[1], action.backpack_extend[1]);
                    }
                }
            }

            actions.Clear();
            actions = null;

            var noticeList = new List<ChangeNoticeData>();

            if (dicAttrs.items.Count > 0)
                noticeList.Add(CreateNoticeData(dicAttrs.items, NoticeType.ItemChange));

            if (dicAttrs.attrs.Count > 0)
                noticeList.Add(CreateNoticeData(dicAttrs.attrs, NoticeType.AttrChange));

            if (dicAttrs.backpack_extend.Count > 0)
            {
                // Shown during conversion itself, with the final capacity after all extensions,
                // which is 40 in the example above.
                root.ShowInfoMsg(SysMsgID.BackpackExtendSuccess, null, dicAttrs.backpack_extend[1]);
            }

            // Null is what ExecuteConsumeNoticeData checks to skip the notice panel.
            if (noticeList.Count == 0)
                noticeList = null;

            return new ConsumeActions(noticeList, dicAttrs.round_end);
        }

        public void ExecuteConsumeNoticeData(ConsumeActions acts, Action cb)
        {
            // Tolerates a null cb, and runs either at once or after the notice panel finishes.
            PanelChangeNotice.onFinish _CbNoticeFinished = () =>
            {
                if (cb != null)
                    cb();
            };

            if (acts.NoticeData == null)
            {
                _CbNoticeFinished();
                return;
            }

            root.ShowMultiChangeNotice(acts.NoticeData, _CbNoticeFinished);
        }

        public void ExecuteConsumeRoundEnd(ConsumeActions acts)
        {
            if (acts.RoundEnd)
                sceneMgr.SwitchScene("finale");
        }

        #endregion

        #region Local variables
        private class ConsumeActionItem
        {
            // 物品 = id
            // 屬性 = attr_id (int)
            public int id;
            /// <summary>
            /// Change for that id, passed to the notice as its value.
            /// </summary>
            public int amount;
        }

        private class ConsumeAction
        {
            public List<ConsumeActionItem> items;
            public List<ConsumeActionItem> attrs;
            public int schedule_quota;
            public bool round_end;
            public List<int> backpack_extend;   // [ before, after ], maxLength=2
        }
        #endregion

        private SceneGlobal root { get { return SingletonBase<SceneGlobal>.Instance; } }
        private SceneManager sceneMgr { get { return SingletonBase<SceneManager>.Instance; } }

        public SceneGlobalItem() { }

        public void Dispose()
        {
        }

        private ChangeNoticeData CreateNoticeData(List<ConsumeActionItem> items, NoticeType nType)
        {
            // One notice per type, holding one entry per list item in list order.
            var ret = new ChangeNoticeData(nType);

            for (var i = 0; i < items.Count; ++i)
            {
                ret.SetChangeIdAndValue(items[i].id, items[i].amount);
            }

            return ret;
        }
    }
}
