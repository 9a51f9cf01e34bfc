/*
 * Shows another player's shared profile in the "panel_friendinfo" panel. Opening by account or uid
 * activates this object, sends a lookup request and starts WaitRpc, which waits for the panel to
 * load and then for the reply. It then hooks the back and equipment-click events, fills the
 * attribute, mount, profile and equipment icon fields, and builds two character models. Built
 * models are cached by part names in two dictionaries that live until OnDestroy, and each build
 * result goes to the panel, which is switched to once it reports IsModelReady. Pressing back sets
 * IsDone, which hides this object and calls doneCb, and OnDisable then removes the listeners.
 * SetAnchor must be called before opening, since WaitRpc loads the panel under the anchor's
 * transform.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

using TitanUtil;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Core.Gui.Panel;
using Game.Core.Model.Character;
using Game.Core;
using Game.Core.Form;
using Game.Core.Gui;

using Form = Game.Form;
using Game.Gui.Panel ;
using Game.Form.Table;
using Game.Form.Row;
using Game.Backpack;
using Game.Play;
using Game.Play.ShareInfo ;

namespace Game.ShareInfo
{
    public class ShareInfoCtrl : MonoBehaviour 
    {
        /// <summary>
        /// Callback type run once each time the view is closed through the back button.
        /// </summary>
        public delegate void ShareInfoCtrlIsDone();
        /// <summary>
        /// Set by the owner; it may stay null, in which case closing only deactivates the object.
        /// </summary>
        public ShareInfoCtrlIsDone doneCb = null;
        private UIAnchor _anchor = null;
        /// <summary>
        /// Both caches are created lazily in WaitRpc and keyed by joined part names; the
        /// GameObjects in them belong to this component and are destroyed in OnDestroy.
        /// </summary>
        private Dictionary<string, GameObject> _cacheSdModels;
        private Dictionary<string, GameObject> _cacheAvgModels;

        /// <summary>
        /// Maps the numeric rank in CommonInfo to its label; only ranks 1 to 6 are present, and the
        /// dictionary indexer throws for any other value.
        /// </summary>
        private Dictionary<int, string> _rankString = new Dictionary<int, string> {
            { 1, "D" },
            { 2, "C" },
            { 3, "B" },
            { 4, "A" },
            { 5, "S" },
            { 6, "SS" },
        };

        /// <summary>
        /// Set only by OpenShareInfoByAcc and cleared in Awake and OnDisable; shown as the player
        /// id when the reply carries no id.
        /// </summary>
        private string _acc;
        private bool _isDone = false;
        /// <summary>
        /// Reply from the last completed request; OnClickEqItem reads it, so equipment clicks
        /// always refer to the player shown most recently.
        /// </summary>
        private ShareInfoData _data;

        public bool IsDone
        {
            get
            {
                return _isDone;
            }
            // Only a change of value does anything. Setting true hides the object before calling
            // doneCb, and OnEnable sets it back to false so the next back press fires again.
            private set
            {
                if (_isDone != value)
                {
                    _isDone = value;
                    if (_isDone)
                    {
                        // Deactivating runs OnDisable right away, which removes the panel
                        // listeners before doneCb runs.
                        gameObject.SetActive(false);
                        if (doneCb != null)
                        {
                            this.doneCb();
                        }
                    }
                }
            }
        }
        //------------------------------------------------------
        public void SetAnchor(UIAnchor anchor) { this._anchor = anchor; }

        public void OpenShareInfoByAcc(string acc)
        {
            // The object is activated first because Unity cannot start a coroutine on an inactive
            // GameObject; activation also runs OnEnable, which resets IsDone.
            if (!this.gameObject.activeInHierarchy)
            {
                this.gameObject.SetActive(true);
            }
            
            var req = SingletonBase<Player>.Instance.PlayerShareInfo.SendFindByAccReq(acc);
            // Only this path records the account; the uid path leaves _acc as it is.
            this._acc = acc ;
            StartCoroutine(WaitRpc(req));
        }

        public void OpenShareInfoByUid(string uid)
        {
            if (!this.gameObject.activeInHierarchy)
            {
                this.gameObject.SetActive(true);
            }

            var req = SingletonBase<Player>.Instance.PlayerShareInfo.SendFindByUidReq(uid);
            StartCoroutine(WaitRpc(req));
        }
        //------------------------------------------------------
        void Awake() 
        {
            this._acc = string.Empty ;
        }

        void Start() 
        {
        }
        
        void Update() 
        {
        }

        void OnEnable() 
        {
            this.IsDone = false ;
        }

        void OnDisable() 
        {
            // During shutdown the method returns before calling into the panel manager.
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            this._acc = string.Empty;
            // Removes the two listeners that WaitRpc added; the HasListener checks skip any
            // listener that was never added, for example when no reply arrived.
            var panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelShareInfo>("panel_friendinfo");
            
            if (panel.Event.HasListener(PanelShareInfoEventType.BACK_ON_CLICK, OnClickBack)) 
            {
                panel.Event.RemoveListener(PanelShareInfoEventType.BACK_ON_CLICK, OnClickBack);
            }

            if (panel.Event.HasListener(PanelShareInfoEventType.EQ_ITME_ON_CLICK, OnClickEqItem))
            {
                panel.Event.RemoveListener(PanelShareInfoEventType.EQ_ITME_ON_CLICK, OnClickEqItem);
            }
        }

        void OnDestroy()
        {
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            // Both caches stay null when no reply was ever handled, because WaitRpc creates them.
            if (_cacheAvgModels != null)
            {
                foreach (GameObject go in _cacheAvgModels.Values)
                {
                    if (go != null)
                    {
                        GameObject.Destroy(go);
                    }
                }
                _cacheAvgModels.Clear();
            }

            if (_cacheSdModels != null)
            {
                foreach (GameObject go in _cacheSdModels.Values)
                {
                    if (go != null)
                    {
                        GameObject.Destroy(go);
                    }
                }
                _cacheSdModels.Clear();
            }
        }

        void OnClickBack(PanelShareInfoEvent e) 
        {
            this.IsDone = true ;
        }
        void OnClickEqItem(PanelShareInfoEvent e) 
        {
            // The event value is the slot index, offset from the Weapon item type in the
            // same way as the icon loop in WaitRpc. For example, slot 2 reads key Weapon + 2.
            int light = (int)e.Value;
            int itemType = (int)ItemType.Weapon + light;
            // A slot with no item in the shared backpack does nothing.
            if (_data.Backpack.ContainsKey(itemType))
            {
                var item = _data.Backpack[itemType];
                var panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelShareInfo>("panel_friendinfo");

                // Only the item id and level come from the shared data; every other argument is
                // zero or false.
                Backpack.Stash.VrItem vrItem = new Backpack.Stash.VrItem(item.id, 0, item.level,0, 0, 0, false);

                panel.SetEquipmentDetailAndActive(vrItem);
            }

        }

        /// <summary>
        /// Looks up the character row for the model, face and hair names and the cloth row for the
        /// body model. On a cache hit the stored model is handed to the panel at once; on a miss
        /// the parts are built and CbBuildAvgChar receives the result.
        /// </summary>
        void BuildAvgModel(int charId, int clothesID)
        {
            CharacterDesignTable cTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
            CharacterDesignData cData = cTable.GetDesignData(charId);
            ClothDesignTable clothTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
            ClothDesignData clothData = clothTable.GetDesignData(clothesID);
            
            string avgModelName = cData.avgModelName;
            string avgFace = cData.avgFace;
            string avgHair = cData.avgHair;
            // Models are cached by hair, face, model name and cloth model.
            string cacheKey = string.Format("{0}_{1}_{2}_{3}", avgHair, avgFace, avgModelName, clothData.model);
            // The cache is expected to exist here, since WaitRpc creates it before calling this
            // method.
            if (_cacheAvgModels.ContainsKey(cacheKey))
            {
                var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_friendinfo") as PanelShareInfo;
                panel.SetAvgModel(_cacheAvgModels[cacheKey]);
                // Switching waits for panel.IsModelReady, and every path that hands over a model
                // makes this same check right after.
                if (panel.IsModelReady)
                {
                    SingletonBase<PanelManager>.Instance.SwitchPanel("panel_friendinfo");
                }
            }
            else
            {
                var builder = new CharBuilder(CharType.Avg, avgModelName);
                builder.AddPartToBuild(CharPartType.Base, avgModelName + "_00000_body");
                builder.AddPartToBuild(CharPartType.Hair, avgHair);
                builder.AddPartToBuild(CharPartType.Face, avgFace);
                builder.AddPartToBuild(CharPartType.Body, clothData.model);
                builder.SetAnimCtrller(avgModelName + "_controller_00");
                // cacheKey is passed through the builder and comes back as args[0] in the
                // callback.
                builder.Build(CbBuildAvgChar, cacheKey);
            }
        }
        void CbBuildAvgChar(CharCtrl charCtrl, CharException charException, params object[] args)
        {
            // A failed build is logged and not cached, so a later open tries the build again.
            if (charCtrl == null)
            {
                Log.Warn("{0}", charException);
                return;
            }

            var key = args[0] as string;
            // Assigning through the indexer replaces an entry with the same key instead of
            // throwing.
            _cacheAvgModels[key] = charCtrl.gameObject;
            
            var panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelShareInfo>("panel_friendinfo");
            panel.SetAvgModel(charCtrl.gameObject);
            if (panel.IsModelReady)
            {
                SingletonBase<PanelManager>.Instance.SwitchPanel("panel_friendinfo");
            }
        }

        /// <summary>
        /// Unlike the Avg model, all three part names come from the cloth row, while the base body
        /// "sdx_00000_body" and the controller are fixed, and the build runs with the NoShadow
        /// option.
        /// </summary>
        void BuildSdModel(int clothesID)
        {
            ClothDesignTable clothTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
            ClothDesignData clothData = clothTable.GetDesignData(clothesID);
            
            string sdModelName = clothData.sdModel;
            string sdFace = clothData.sdFace;
            string sdHair = clothData.sdHair;
            string cacheKey = string.Format("{0}_{1}_{2}", sdHair, sdFace, sdModelName);
            if (_cacheSdModels.ContainsKey(cacheKey))
            {
                var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_friendinfo") as PanelShareInfo;
                panel.SetSdModel(_cacheSdModels[cacheKey]);
                if (panel.IsModelReady)
                {
                    SingletonBase<PanelManager>.Instance.SwitchPanel("panel_friendinfo");
                }
            }
            else
            {
                var builder = new CharBuilder(CharType.Sdx, "sdx");
                builder.AddPartToBuild(CharPartType.Base, "sdx" + "_00000_body");
                builder.AddPartToBuild(CharPartType.Hair, sdHair);
                builder.AddPartToBuild(CharPartType.Face, sdFace);
                builder.AddPartToBuild(CharPartType.Body, sdModelName);
                builder.SetAnimCtrller("sdx_controller_selchar");
                builder.SetBuilderOption(CharBuilderOption.NoShadow);
                builder.Build(CbBuildSdChar, cacheKey);
            }
        }
        void CbBuildSdChar(CharCtrl charCtrl, CharException charException, params object[] args)
        {
            // This callback checks the exception, while CbBuildAvgChar checks for a null charCtrl.
            if (charException != null)
            {
                Log.Warn(charException.Message);
                return;
            }
            SkinnedMeshRenderer skinnedMesh = charCtrl.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            if (skinnedMesh != null)
            {
                // Only the first SkinnedMeshRenderer found under the model gets _Power set to
                // (0.1, 0, 0, 0) on each of its materials; other renderers keep their built
                // values.
                for (int i = 0; i < skinnedMesh.materials.Length; i++)
                {
                    skinnedMesh.materials[i].SetVector("_Power", new Vector4(0.1f, 0.0f, 0.0f, 0.0f));
                }
            }

            var key = args[0] as string;
            _cacheSdModels[key] = charCtrl.gameObject;

            var panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelShareInfo>("panel_friendinfo");
            panel.SetSdModel(charCtrl.gameObject);
            if (panel.IsModelReady)
            {
                SingletonBase<PanelManager>.Instance.SwitchPanel("panel_friendinfo");
            }
        }

        /// <summary>
        /// The panel must finish loading before the reply is used, since its UI fields and events
        /// are needed. On a timeout, SceneGlobal shows its message and returns to the initial
        /// state, and the panel, listeners and _data are left untouched.
        /// </summary>
        IEnumerator WaitRpc(ShareInfoReq req)
        {
            var preq = SingletonBase<PanelManager>.Instance.LoadPanel("panel_friendinfo", this._anchor.transform);
            while (preq.IsDone == false)
            {
                yield return null;
            }
            while (req.IsDone == false)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();

                yield break;
            }

            var panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelShareInfo>("panel_friendinfo");
            // The HasListener checks keep a second open before OnDisable from adding the same
            // handler twice.
            if (panel.Event.HasListener(PanelShareInfoEventType.BACK_ON_CLICK, OnClickBack) == false)
            {
                panel.Event.AddListener(PanelShareInfoEventType.BACK_ON_CLICK, OnClickBack);
            }
            if (panel.Event.HasListener(PanelShareInfoEventType.EQ_ITME_ON_CLICK, OnClickEqItem) == false)
            {
                panel.Event.AddListener(PanelShareInfoEventType.EQ_ITME_ON_CLICK, OnClickEqItem);
            }

            _data = req.data;
            // The caches are created once and kept across later opens, so a player in the same
            // outfit reuses a model that was already built.
            if (this._cacheSdModels == null)
            {
                this._cacheSdModels = new Dictionary<string, GameObject>();
            }
            if (this._cacheAvgModels == null)
            {
                this._cacheAvgModels = new Dictionary<string, GameObject>();
            }

            // The attribute indexes are used as they stand; dodge reads index 16 and precision
            // index 15, so the label order differs from the index order.
            panel.BattleAttrUI.attack.text = _data.Attribute[14].ToString(); ;
            panel.BattleAttrUI.dodge.text = _data.Attribute[16].ToString(); ;
            panel.BattleAttrUI.precision.text = _data.Attribute[15].ToString(); ;
            panel.BattleAttrUI.luck.text = _data.Attribute[17].ToString(); ;
            panel.BattleAttrUI.rank.text = this._rankString[_data.CommonInfo.rank];

            ShareInfoData.ShareInfoBackpackEquipment horse = null;
            // TryGetValue leaves horse null when the backpack has no Mount entry, which selects
            // the fixed message below.
            _data.Backpack.TryGetValue((int)ItemType.Mount, out horse);
            if (horse != null)
            {
                ItemDesignTable iTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
                ItemDesignData iData = iTable.GetDesignData(horse.id);

                // The mount type of the item's design row is turned into a SysMsg string id, and
                // that row's text is shown.
                int stringID = BackpackDefine.GetMountTypeLblStringId(iData.mountType);

                SysMsgDesignTable sTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
                SysMsgDesignData sData = sTable.GetDesignData(stringID);

                panel.BattleAttrUI.horse.text = sData.text;
            }
            else
            {
                SysMsgDesignTable sTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
                SysMsgDesignData sData = sTable.GetDesignData(314);

                panel.BattleAttrUI.horse.text = sData.text;
            }

            // For an open by uid this falls back to whatever _acc holds, which is empty after
            // Awake or OnDisable.
            panel.PlayerInfoUI.playerId.text = _data.id != null ? _data.id.ToString() : this._acc ;
            panel.PlayerInfoUI.playerName.text = _data.Name;
            panel.PlayerInfoUI.level.text = _data.CommonInfo.level.ToString();
            panel.PlayerInfoUI.achievementPoints.text = _data.Achievement.point.ToString();
            panel.PlayerInfoUI.finaleCount.text = _data.Finale.ToString();
            panel.PlayerInfoUI.unlockCG.text = _data.Ownership.ToString();
            panel.PlayerInfoUI.championTimes.text = _data.Achievement.champion.ToString();
            panel.PlayerInfoUI.victoryTimes.text = _data.Achievement.victory.ToString();
            panel.PlayerInfoUI.srEquipCount.text = _data.Achievement.sr.ToString();
            panel.PlayerInfoUI.raceVictoryTimes.text = _data.Achievement.pvp.ToString();

            //equip
            for (int i = 0; i < panel.ItemIconArray.Length; i++)
            {
                // Each icon slot i maps to backpack key Weapon + i. Empty slots are hidden so
                // stale icons from a previous player do not remain.
                int key = (int)ItemType.Weapon + i;
                if(_data.Backpack.ContainsKey(key))
                {
                    ShareInfoData.ShareInfoBackpackEquipment eq = _data.Backpack[key];
                    panel.ItemIconArray[i].SetItemID(eq.id);
                    panel.ItemIconArray[i].gameObject.SetActive(true);
                }
                else
                {
                    panel.ItemIconArray[i].gameObject.SetActive(false);
                }
                    
            }

            // The Avg model needs both the character and clothes ids, the Sd model only the
            // clothes id. Each result is handed to the panel when it is ready.
            BuildAvgModel(_data.CommonInfo.char_id, _data.CommonInfo.clothes_id);
            BuildSdModel(_data.CommonInfo.clothes_id);
        }
    }
}
