/*
 * Shows a per-character CG album. The first enable fetches the owned CG ids by RPC while
 * "panel_album" loads; each enable then hooks the panel and Esc events and fills the slots for the
 * panel's first character. The slot order comes from the character's album design rows after
 * filtering. Each slot shows the owned CG's small sprite, a default placeholder for a CG not
 * owned, or nothing past the list's end. Character clicks switch the set, clicks on an owned CG
 * open the big view, and Esc or the home button close things. The panel is looked up by name from
 * PanelManager each time, not cached.
 */
namespace Game.Scene.SubScene
{
    using System.Collections;
    using System.Collections.Generic;
    using Game.Core.Common;
    using Game.Core.Form;
    using Game.Core.Gui.Panel;
    using Game.Core.Scene;
    using Game.Form.Row;
    using Game.Form.Table;
    using Game.Gui.Panel;
    using Game.Play;
    using Game.Play.Ownership;
    using TitanUtil;

    public class SubSceneAlbum : SceneBase
    {
        /// <summary>
        /// Its transform is the parent the album panel loads under.
        /// </summary>
        [UnityEngine.SerializeField]
        private UIAnchor _centerAnchor;

        /// <summary>
        /// Character whose CGs are shown; it starts as the panel's first character and changes on
        /// character clicks.
        /// </summary>
        private int _curChar;

        /// <summary>
        /// Set after the first full enable. Later enables skip the RPC and panel load and reuse the
        /// panel that is already loaded.
        /// </summary>
        private bool _init;

        public SubSceneAlbum()
            : base()
        {
        }

        protected override void OnSceneAwake()
        {
            SceneName = "album";
            _init = false;
        }

        protected override void OnSceneStart()
        {
        }

        protected override void OnSceneUpdate()
        {
        }

        protected override void OnSceneEnabled()
        {
            StartCoroutine(PreDoWhenEnable());
        }

        /// <summary>
        /// Removes the listeners that PreDoWhenEnable adds without duplicate checks, so each enable
        /// starts with exactly one registration of each. The panel is neither hidden nor unloaded
        /// here.
        /// </summary>
        protected override void OnSceneDisabled()
        {
            PanelAlbum panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_album") as PanelAlbum;
            if (null != panel)
            {
                panel.Event.RemoveListener(PanelAlbumEventType.CLICK_HOME_BTN, OnClickHomeBtn);
                panel.Event.RemoveListener(PanelAlbumEventType.CLICK_RIGHT_ITEM, OnClickCharacterItem);
                panel.Event.RemoveListener(PanelAlbumEventType.CLICK_LEFT_ITEM, OnClickCgItem);
            }

            SceneGlobal.Instance.Event.RemoveListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        protected override void OnSceneDestroy()
        {
        }

        private void InitPanelAlbumData()
        {
            PanelAlbum panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_album") as PanelAlbum;
            // Falls back to character id 1 when the panel cannot be found.
            int charID = null != panel ? panel.GetCharacterID(0) : 1;
            _curChar = charID;
            ShowCharCgs();
        }

        /// <summary>
        /// Example: with 6 panel slots, 4 filtered design rows, and the player owning rows 0 and 2,
        /// slots 0 and 2 show CGs, slots 1 and 3 show the default, and slots 4 and 5 are not shown.
        /// </summary>
        private void ShowCharCgs()
        {
            List<int> curCharCgs = Player.Instance.PlayerOwnership.GetCGs(_curChar);
            List<AlbumDesignData> albumDesDatas = GetCharCgsDesignData();

            PanelAlbum panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_album") as PanelAlbum;
            if (!panel.IsActive)
            {
                panel.SetActive(true);
            }

            int itemNum = panel.GetCgItemCount();
            for (int i = 0; i < itemNum; ++i)
            {
                string atlas = string.Empty;
                string name = string.Empty;
                PanelAlbum.ShowType show = PanelAlbum.ShowType.NotShow;
                
                if (i < albumDesDatas.Count)
                {
                    if (curCharCgs.Contains(albumDesDatas[i].id))
                    {
                        atlas = albumDesDatas[i].smallAtlas;
                        name = albumDesDatas[i].smallSprite;
                        show = PanelAlbum.ShowType.ShowCG;
                    }
                    else
                    {
                        show = PanelAlbum.ShowType.ShowDefault;
                    }
                }

                panel.SetCg(i, atlas, name, show);
            }

            panel.SetCgsReposition();
        }

        /// <summary>
        /// Scroll-view callback for reusing an item at index idx; it applies the same three-way
        /// rule as ShowCharCgs. It returns false and leaves the item untouched when idx is past the
        /// filtered list.
        /// </summary>
        public bool OnCgItemChange(int idx, UICustomScrollViewItem item)
        {
            List<int> curCharCgs = Player.Instance.PlayerOwnership.GetCGs(_curChar);
            List<AlbumDesignData> albumDesDatas = GetCharCgsDesignData();

            PanelAlbum panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_album") as PanelAlbum;
            if (!panel.IsActive)
            {
                panel.SetActive(true);
            }

            string atlas = string.Empty;
            string name = string.Empty;
            PanelAlbum.ShowType show = PanelAlbum.ShowType.NotShow;

            if (idx < albumDesDatas.Count)
            {
                if (curCharCgs.Contains(albumDesDatas[idx].id))
                {
                    atlas = albumDesDatas[idx].smallAtlas;
                    name = albumDesDatas[idx].smallSprite;
                    show = PanelAlbum.ShowType.ShowCG;
                }
                else
                {
                    show = PanelAlbum.ShowType.ShowDefault;
                }

                panel.SetCgWhenItemChange(item, atlas, name, show);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Filters the character's album rows. When DisableSomeThing is set, blacklisted cgIds are
        /// skipped, and rows whose type equals 2 are always dropped. ShowCharCgs, OnCgItemChange
        /// and OnClickCgItem all rebuild this list the same way, so a slot index means the same row
        /// in each.
        /// </summary>
        private List<AlbumDesignData> GetCharCgsDesignData()
        {
            AlbumDesignTable albumDT = SingletonBase<DesignTableManager>.Instance.GetDesignTable<AlbumDesignTable>();
            List<AlbumDesignData> tempAlbumDesigns = albumDT.GetCharAlbumDesignDataList(_curChar);

            List<AlbumDesignData> workAlbumDesigns = new List<AlbumDesignData>();
            for(int i = 0; i < tempAlbumDesigns.Count; i++)
            {
                AlbumDesignData albumData = tempAlbumDesigns[i];

                if (GameRuntime.DisableSomeThing)
                {
                    BlacklistDesignTable bl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BlacklistDesignTable>();
                    if(null != bl && bl.CheckIdInBlacklist(albumData.cgId))
                    {
                        continue;
                    }
                }

                if (albumData.type != 2)
                {
                    workAlbumDesigns.Add(albumData);
                }
            }

            return workAlbumDesigns;
        }

        private void OnClickHomeBtn(PanelAlbumEvent e)
        {
            IsDone = true;
        }

        private void OnClickCharacterItem(PanelAlbumEvent e)
        {
            // The event value is an index into the panel's character list, which is mapped to an
            // id. Clicking the current character does nothing.
            int charIdx = (int)e.Value;
            PanelAlbum panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_album") as PanelAlbum;
            int charID = panel.GetCharacterID(charIdx);
            if (charID == _curChar)
            {
                return;
            }

            _curChar = charID;
            ShowCharCgs();
        }

        /// <summary>
        /// Opens the big view only for an index inside the filtered list whose CG the player owns.
        /// The normal CG name is passed as both arguments.
        /// </summary>
        private void OnClickCgItem(PanelAlbumEvent e)
        {
            int cgIdx = (int)e.Value;
            List<int> curCharCgs = Player.Instance.PlayerOwnership.GetCGs(_curChar);
            List<AlbumDesignData> charCgDesignData = GetCharCgsDesignData();
            
            if (cgIdx >= charCgDesignData.Count)
            {
                return;
            }

            int cgId = charCgDesignData[cgIdx].id;
            if(!curCharCgs.Contains(cgId))
            {
                return;
            }

            AlbumDesignTable albumDT = SingletonBase<DesignTableManager>.Instance.GetDesignTable<AlbumDesignTable>();
            string normalName = albumDT.GetNormalCgName(cgId);

            PanelAlbum panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_album") as PanelAlbum;
            panel.SetBigCg(normalName, normalName);
        }

        /// <summary>
        /// The first Esc closes the big CG if it is open; otherwise Esc closes the panel.
        /// </summary>
        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            PanelAlbum panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_album") as PanelAlbum;
            if (null != panel)
            {
                if (panel.IsBigCgActive())
                {
                    panel.SetBigCgActive(false);
                }
                else
                {
                    panel.ClosePanel();
                }
            }
        }

        /// <summary>
        /// On the first enable, the CG request and the panel load run together, and the CG request
        /// is awaited first. A timeout ends the coroutine with a message. An error ends the scene
        /// only if CGs were never obtained; otherwise it is ignored. Progress rises by 0.6 once
        /// data and panel are ready, and by 0.4 after the slots are filled.
        /// </summary>
        private IEnumerator PreDoWhenEnable()
        {
            if (!_init)
            {
                OwnershipRpcRequest req = Player.Instance.PlayerOwnership.GetOrPollCgsReq();
                LoadPanelRequest panelReq = SingletonBase<PanelManager>.Instance.LoadPanel("panel_album", _centerAnchor.transform);
                
                while (!req.IsDone)
                {
                    yield return null;
                }
                if (req.TimeOut)
                {
                    SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                    yield break;
                }
                if (null != req.Error && !Player.Instance.PlayerOwnership.IsGetCgs)
                {
                    IsDone = true;
                    Log.Error("{0}", req.Error);
                    yield break;
                }

                while (!panelReq.IsDone)
                {
                    yield return null;
                }
            }

            Progress += 0.6f;

            PanelAlbum panelAlbum = SingletonBase<PanelManager>.Instance.GetPanel("panel_album") as PanelAlbum;
            panelAlbum.Event.AddListener(PanelAlbumEventType.CLICK_HOME_BTN, OnClickHomeBtn);
            panelAlbum.Event.AddListener(PanelAlbumEventType.CLICK_RIGHT_ITEM, OnClickCharacterItem);
            panelAlbum.Event.AddListener(PanelAlbumEventType.CLICK_LEFT_ITEM, OnClickCgItem);
            panelAlbum.SetItemChangeIndexToShowItemCb(OnCgItemChange);

            SceneGlobal.Instance.Event.AddListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);

            InitPanelAlbumData();

            Progress += 0.4f;

            // Reached only on the successful path, so an early exit leaves _init false and the
            // next enable fetches again.
            if (!_init)
            {
                _init = true;
            }
        }
    }
}
