/*
 * Keeps the client copy of the player's clothes: owned items with their levels, the worn item and
 * its attribute modifiers. Requests go out through SendServerReq as ClothesRpcReq ops. Server
 * replies come back through OnClientCmdReceived, which updates state, dispatches events and
 * completes the op whose id matches the reply. A clothes list may arrive split over several
 * replies, which SetClothesList joins per request id before parsing. Design-table levels drive
 * IsMaxLevel and EvolveItemId, and the worn item's add and multiply values feed the player's
 * additional attributes.
 */
using System;
using System.Collections.Generic;
using Game.Core.Event;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Common;
using Game.Clothes;
using Game.Form.Table;
using Game.Scene;
using Newtonsoft.Json;

namespace Game.Play.Clothes
{
    public class PlayerClothes
    {
        public EventDispatcher<ClothesEvent> Event;

        private int _curClothesItemId;
        private ClothesBase _usingClothes;
        private List<ClothesBase> _clothesList;

        /// <summary>
        /// Set after a complete clothes list has been applied; SendClothesReq then answers from the
        /// cache instead of asking the server.
        /// </summary>
        private bool _dataReceived = false;

        /// <summary>
        /// Partial JSON text of a clothes list reply, keyed by request id, held until the chunk
        /// flagged as last arrives.
        /// </summary>
        private Dictionary<ulong, string> _packageStrarg = new Dictionary<ulong, string>();

        public PlayerClothes()
        {
            Event = new EventDispatcher<ClothesEvent>();
            _clothesList = new List<ClothesBase>();
        }

        public int CurClothesItemId
        {
            get 
            { 
                return _curClothesItemId; 
            }
            // Rebuilds _usingClothes with the level currently in _clothesList, so the list must be
            // updated before this setter runs; later list changes leave _usingClothes as it was
            // until the setter runs again.
            private set
            {
                _curClothesItemId = value;
                _usingClothes = new ClothesBase(value, GetClothesLevel(value));
            }
        }

        public List<ClothesBase> ClothesList
        {
            get { return _clothesList; }
        }

        /// <summary>
        /// Linear search by item id; clothes that are not owned report level 0.
        /// </summary>
        public int GetClothesLevel(int itemId)
        {
            int index = -1;
            for (int i = 0; i < _clothesList.Count; i++)
            {
                if (_clothesList[i].ItemId == itemId)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                return _clothesList[index].Level;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// A missing design row or a maxLevel of 0 means no cap, so the result is false; e.g.
        /// maxLevel 5 with owned level 5 gives true, while an unowned item at level 0 gives false.
        /// </summary>
        public bool IsMaxLevel(int itemId)
        {
            var data = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            var itemData = data.GetDesignData(itemId);
            int maxLv = itemData != null ? itemData.maxLevel : 0;
            if (maxLv != 0)
            {
                return (GetClothesLevel(itemId) >= maxLv);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the next item id, design field v1, only for item case 203 already at its max
        /// level; returns 0 if that next item is itself at max or if either condition fails.
        /// </summary>
        public int EvolveItemId(int itemId)
        {
            var data = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            var itemData = data.GetDesignData(itemId);
            if (itemData.itemCase == 203 && IsMaxLevel(itemId))
            {
                return IsMaxLevel(itemData.v1) ? 0 : itemData.v1;
            }
            return 0;
        }

        //	获取衣服属性
        public int GetClothesAttrAdd(int attrID)
        {
            // Neutral values when nothing is worn, 0 here and 1.0 for multiplication, so callers
            // can apply the result unconditionally.
            if (_usingClothes == null)
            {
                return 0;
            }
            return _usingClothes.GetAttrAddition(attrID);
        }

        public float GetClothesAttrMul(int attrID)
        {
            // 1.0 leaves a multiplied attribute unchanged.
            if (_usingClothes == null)
            {
                return 1.0f;
            }
            return _usingClothes.GetAttrMultiplication(attrID);
        }

        private void SetClothesList(ulong id, List<uint> intArgs, List<string> strArgs)
        {
            // intArgs[6] is the last-chunk flag; only a value of 1 triggers parsing.
            int index = (int)intArgs[6];
            // A chunk that is exactly "[]" becomes "{}" so an empty list still deserializes as a
            // dictionary.
            string str = ConvertJsonTable(strArgs[0]);
            if (!_packageStrarg.ContainsKey(id))
            {
                _packageStrarg.Add(id, string.Empty);
            }
            // Chunks are appended in arrival order; e.g. {"5001":3, followed by "5002":1} with
            // flag 1 gives {"5001":3,"5002":1}, two owned clothes.
            _packageStrarg[id] = string.Format("{0}{1}", _packageStrarg[id], str);
            if (index != 1)
            {
                return;
            }
            str = _packageStrarg[id].ToString();
            // The buffer for this id is dropped before parsing, so a later reply with the same id
            // starts from empty text.
            _packageStrarg.Remove(id);
            // JSON keys are item ids and values are levels; the whole list is replaced, not
            // merged.
            var sData = JsonConvert.DeserializeObject<Dictionary<int, int>>(str);
            _clothesList = new List<ClothesBase>();
            foreach (KeyValuePair<int, int> l in sData)
            {
                ClothesBase clothes = new ClothesBase(l.Key, l.Value);
                _clothesList.Add(clothes);
            }
            SortByCharId();
            // A zero in intArgs[1] leaves the worn item and its modifiers unchanged.
            if (intArgs.Count > 1 && intArgs[1] != 0)
            {
                CurClothesItemId = (int)intArgs[1];
            }
            ClothesLvUpCtrl clothesLvUpCtrl = null;
            // Level-up notices are queued only while the home scene is current; elsewhere the
            // controller stays null and notices are dropped.
            if (SingletonBase<SceneManager>.Instance.CurScene.SceneName == "home")
            {
                var sceneHome = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
                clothesLvUpCtrl = sceneHome.GetClothesLvUpCtrl();
            }
            if (intArgs.Count > 2 && intArgs[2] != 0)
            {
                if (clothesLvUpCtrl != null)
                {
                    clothesLvUpCtrl.AddNotice(new ClothesLvUpNotice((int)intArgs[2], false));
                }
            }
            // A max-level notice is built only when no plain level-up id came in intArgs[2]; the
            // given item is attached only when both id and amount are non-zero.
            if (intArgs.Count > 3 && intArgs[2] == 0 && intArgs[3] != 0)
            {
                var notice = new ClothesLvUpNotice((int)intArgs[3], true);
                if (intArgs.Count > 5 && intArgs[4] != 0 && intArgs[5] != 0)
                {
                    notice.giveItemId = (int)intArgs[4];
                    notice.giveAmount = (int)intArgs[5];
                }
                if (clothesLvUpCtrl != null)
                {
                    clothesLvUpCtrl.AddNotice(notice);
                }
            }
            // Event 4 fires and the cache flag is set only after a complete list was applied;
            // player attributes are then recomputed from the new clothes data.
            Event.Dispatch(4, new ClothesEvent());
            _dataReceived = true;

            SingletonBase<Player>.Instance.PlayerAttrs.UpdateAdditionalAttr();
        }

        /// <summary>
        /// Plays queued notices only while the home scene is current.
        /// </summary>
        public void PlayLevelUpNotice()
        {
            ClothesLvUpCtrl clothesLvUpCtrl = null;
            if (SingletonBase<SceneManager>.Instance.CurScene.SceneName == "home")
            {
                var sceneHome = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
                clothesLvUpCtrl = sceneHome.GetClothesLvUpCtrl();
            }
            if (clothesLvUpCtrl != null)
            {
                clothesLvUpCtrl.Play();
            }
        }

        public void SortByCharId()
        {
            if (_clothesList == null)
            {
                return;
            }
            _clothesList.Sort(ClothesCompare);
        }

        /// <summary>
        /// Orders clothes of the player's current character first, then other characters by
        /// ascending CharId, and within one character by ascending ItemId; e.g. with CharId 3,
        /// (1,10),(3,20),(3,5) sorts to (3,5),(3,20),(1,10).
        /// </summary>
        private int ClothesCompare(ClothesBase x, ClothesBase y)
        {
            int charID = SingletonBase<Player>.Instance.PlayerCommonInfo.CharId;
            if (x.CharId == y.CharId)
            {
                return x.ItemId < y.ItemId ? -1 : 1;
            }
            else if (x.CharId == charID)
            {
                return -1;
            }
            else if (y.CharId == charID)
            {
                return 1;
            }
            else
            {
                return x.CharId < y.CharId ? -1 : 1;
            }
        }

        /// <summary>
        /// Shows a message for three known errnos and ignores the rest. It then always dispatches
        /// event 1 with the unchanged CurClothesItemId, the same event a successful change sends.
        /// </summary>
        private void ChangeClothesErrorHandle(ClothesRpcErrno errno)
        {
            switch (errno)
            {
                case ClothesRpcErrno.DoesntOwnClothes:
                    SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.DoesntOwnClothes, null, (int)errno);
                    break;
                case ClothesRpcErrno.InconsistentCharacter:
                    SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.InconsistentCharacter, null, (int)errno);
                    break;
                case ClothesRpcErrno.WrongItemId:
                    SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.WrongClothesItemId, null, (int)errno);
                    break;
                default:
                    break;
            }
            Event.Dispatch(1, new ClothesEvent(CurClothesItemId));
        }

        public ClothesRpcReq SendClothesReq()
        {
            // Once a complete list is cached, a new op is completed at once with no error and
            // nothing is sent to the server.
            if (_dataReceived)
            {
                var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<ClothesRpcReq>(7f);
                op.Done(null);
                return op;
            }
            var req = SendServerReq(ClothesRpcCmd.ClothesReq, null, null);
            return req;
        }

        public ClothesRpcReq SendChangeClothesReq(int itemId)
        {
            List<uint> intArgs = new List<uint>();
            intArgs.Add((uint)itemId);
            var req = SendServerReq(ClothesRpcCmd.ChangeClohesReq, intArgs, null);
            return req;
        }

        public ClothesRpcReq SendServerReq(ClothesRpcCmd cmd, List<uint> intArgs, List<string> strArgs)
        {
            // Timeout argument is 7f; Execute runs only when creation left no error, and the op is
            // returned either way so callers can inspect Error.
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<ClothesRpcReq>(7f);
            if (op.Error == null)
            {
                op.Execute(cmd, intArgs, strArgs);
            }
            return op;
        }

        public void OnClientCmdReceived(ClothesRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            // intArgs[0] carries the errno for every command.
            ClothesRpcErrno errno = (ClothesRpcErrno)(int)intArgs[0];

            if (errno != ClothesRpcErrno.Success)
            {
                TitanUtil.Log.Error("get error({0}) cmd {1}", errno, cmd);
                switch (cmd)
                {
                    case ClothesRpcCmd.ChangeClothesRply:
                        ChangeClothesErrorHandle(errno);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (cmd)
                {
                    // Returns before completing the op while more chunks are expected, so the
                    // caller's op stays pending until the last chunk.
                    case ClothesRpcCmd.ClothesRply:
                        SetClothesList(id, intArgs, strArgs);
                        if (intArgs[6] != 1)
                        {
                            return;
                        }
                        break;
                    case ClothesRpcCmd.ChangeClothesRply:
                        // Sets the worn item, which rebuilds its modifiers, before recomputing
                        // attributes and notifying listeners.
                        CurClothesItemId = (int)intArgs[1];
                        SingletonBase<Player>.Instance.PlayerAttrs.UpdateAdditionalAttr();
                        Event.Dispatch(1, new ClothesEvent(CurClothesItemId));
                        break;
                    default:
                        break;
                }
            }

            // The reply id is the op Id sent with the request; success completes it with null, an
            // error with the mapped exception.
            if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                var op = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<ClothesRpcReq>(id);
                op.Done(ClothesRpcReq.ToClothesException(errno));
            }
        }

        /// <summary>
        /// Only an exact "[]" is replaced; null, empty and all other strings pass through
        /// unchanged.
        /// </summary>
        private string ConvertJsonTable(string str)
        {
            if (!string.IsNullOrEmpty(str))
                if (str == "[]")
                    str = "{}";
            return str;
        }

        /// <summary>
        /// Reverse of ConvertJsonTable: only an exact "{}" becomes "[]".
        /// </summary>
        private string ConvertJsonArray(string str)
        {
            if (!string.IsNullOrEmpty(str))
                if (str == "{}")
                    str = "[]";
            return str;
        }
    	
    }
}
