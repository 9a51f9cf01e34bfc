/*
 * Shows a sprite from an atlas prefab loaded through AssetsManager on this object's UISprite, and
 * keeps a reference count on that asset while it is shown. SetAtlas reuses the current atlas when
 * its name matches and its texture is present. Otherwise it releases the old asset, records the
 * request in _curAssignData and, once Awake has set Ready, asks AssetsManager for the prefab.
 * CbLoadAtlasFinish applies a reply only if it still matches the latest request, then raises the
 * ref count and records the uri that RemoveAtlas and OnDestroy later release. The ById methods
 * look up names in design tables. The static Preload methods load an atlas without touching any
 * sprite.
 */
namespace Game.Core.Gui.Component
{
    using System;
    using UnityEngine;
    using TitanUtil;
    using Game.Core.Asset;
    using Game.Core.Common;
    using Game.Form;
    using Game.Form.Row;
    using Game.Form.Table;
    using Game.Core.Form;

    public class AssignAtlasCtrl : MonoBehaviour
    {
        /// <summary>
        /// Receives true when the atlas was loaded, or for SetAtlas loaded and applied, and false
        /// otherwise; the caller's arguments are passed back.
        /// </summary>
        public delegate void CompleteCallback(bool success, object[] args);

        [SerializeField]
        private UISprite _uiSprite;

        /// <summary>
        /// Uri of the asset whose ref count this control currently holds, empty when it holds none.
        /// RemoveAtlas and EnforceDeleteAtlas release it and clear it.
        /// </summary>
        private string _assetUri;

        /// <summary>
        /// True from sending a SetAtlas load until its reply arrives.
        /// </summary>
        private bool _loading;

        /// <summary>
        /// Set in Awake. Until then the sprite setters and removal are ignored, and SetAtlas only
        /// records its request.
        /// </summary>
        private bool _ready;

        /// <summary>
        /// The latest SetAtlas request not yet applied. Replies are checked against it, and it is
        /// cleared once one is applied.
        /// </summary>
        private AssignAtlasData _curAssignData;

        public UIAtlas Atlas
        {
            get
            {
                return (!(this._uiSprite == null)) ? this._uiSprite.atlas : null;
            }
            // Ignored before Awake and when no UISprite was found. The sprite's atlas is assigned
            // only when it differs.
            set
            {
                if (!this.Ready)
                {
                    return;
                }
                if (this._uiSprite == null)
                {
                    return;
                }
                if (this._uiSprite.atlas != value)
                {
                    this._uiSprite.atlas = value;
                }
            }
        }

        public string SpriteName
        {
            get
            {
                return (!(this._uiSprite == null)) ? this._uiSprite.spriteName : string.Empty;
            }
            set
            {
                if (!this.Ready)
                {
                    return;
                }
                if (this._uiSprite == null)
                {
                    return;
                }
                if (this._uiSprite.spriteName != value)
                {
                    this._uiSprite.spriteName = value;
                }
            }
        }

        public bool Ready
        {
            get
            {
                return this._ready;
            }
        }

        /// <summary>
        /// Loads the atlas prefab without assigning it or taking a ref count. The callback argument
        /// array has the same three-slot layout as SetAtlas's load: spriteName, cb, args.
        /// </summary>
        public static void PreloadAtlas(string path, string atlasName, string spriteName, AssignAtlasCtrl.CompleteCallback cb, params object[] args)
        {
            AssetUri uri = new AssetUri(path, atlasName, TypeControl.Prefab);
            SingletonBase<AssetsManager>.Instance.GetObject(uri, new AssetsManager.CbGetObjectOrGetFile(AssignAtlasCtrl.CbPreloadAtlasFinish), new object[]
            {
                spriteName,
                cb,
                args
            });
        }

        public void SetAtlas(string path, string atlasName, string spriteName, AssignAtlasCtrl.CompleteCallback cb = null, params object[] args)
        {
            // Example: while atlas hud is shown, SetAtlas with hud and sprite b only switches the
            // sprite name, with no load and no callback. SetAtlas with map releases hud and loads
            // map.
            if (this.Atlas != null && this.Atlas.spriteMaterial.mainTexture != null && this.Atlas.name == atlasName)
            {
                if (this.SpriteName != spriteName)
                {
                    this.SpriteName = spriteName;
                }
            }
            else
            {
                // The old asset is released first, which does nothing before Awake. The request is
                // recorded before the Ready check, so a call made before Awake is replayed there.
                this.RemoveAtlas();
                this._curAssignData = new AssignAtlasData();
                this._curAssignData.path = path;
                this._curAssignData.atlasName = atlasName;
                this._curAssignData.spriteName = spriteName;
                this._curAssignData.cb = cb;
                this._curAssignData.args = args;
                if (this.Ready)
                {
                    AssetUri uri = new AssetUri(path, atlasName, TypeControl.Prefab);
                    SingletonBase<AssetsManager>.Instance.GetObject(uri, new AssetsManager.CbGetObjectOrGetFile(this.CbLoadAtlasFinish), new object[]
                    {
                        spriteName,
                        cb,
                        args
                    });
                    this._loading = true;
                }
            }
        }

        /// <summary>
        /// Skipped before Awake, which is also where _assetUri first becomes empty, and during
        /// shutdown. Clears the sprite, drops one reference on the recorded asset if there is one,
        /// and forgets its uri, so a second call releases nothing more.
        /// </summary>
        public void RemoveAtlas()
        {
            if (!this.Ready)
            {
                return;
            }
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }
            this.Atlas = null;
            this.SpriteName = string.Empty;
            if (this._assetUri != string.Empty)
            {
                SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount(this._assetUri);
            }
            this._assetUri = string.Empty;
        }

        /// <summary>
        /// Like RemoveAtlas, but asks AssetsManager to release the asset outright instead of
        /// decrementing its count. It also runs during shutdown.
        /// </summary>
        public void EnforceDeleteAtlas()
        {
            if (!this.Ready)
            {
                return;
            }
            this.Atlas = null;
            this.SpriteName = string.Empty;
            if (this._assetUri != string.Empty)
            {
                SingletonBase<AssetsManager>.Instance.EnforceReleaseAsset(this._assetUri);
            }
            this._assetUri = string.Empty;
        }

        /// <summary>
        /// args is [spriteName, cb, callerArgs] from PreloadAtlas. A non-null asset counts as
        /// success; anything else reports false and logs the exception message.
        /// </summary>
        private static void CbPreloadAtlasFinish(AssetData assetData, AssetException exception, object[] args)
        {
            AssignAtlasCtrl.CompleteCallback completeCallback = args[1] as AssignAtlasCtrl.CompleteCallback;
            object[] arg = args[2] as object[];
            if (assetData != null)
            {
                if (completeCallback != null)
                {
                    completeCallback(true, arg);
                }
            }
            else
            {
                if (completeCallback != null)
                {
                    completeCallback(false, arg);
                }
                Log.Warn("AssignAtlasToSprite : load error because exception :\n{0}", new object[]
                {
                    exception.Message
                });
            }
        }

        /// <summary>
        /// Takes the UISprite from this object when none was serialized, resets the state and
        /// becomes Ready. It then replays any SetAtlas made before Awake, which now passes the
        /// Ready check and starts the load.
        /// </summary>
        private void Awake()
        {
            if (this._uiSprite == null)
            {
                this._uiSprite = base.gameObject.GetComponent<UISprite>();
                if (this._uiSprite == null)
                {
                    Log.Error("This gameobject ({0}) dones't has UISprite", new object[0]);
                }
            }
            this._assetUri = string.Empty;
            this._loading = false;
            this._ready = true;
            if (this._curAssignData != null)
            {
                this.SetAtlas(this._curAssignData.path, this._curAssignData.atlasName, this._curAssignData.spriteName, this._curAssignData.cb, this._curAssignData.args);
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
            if (this._loading)
            {
                return;
            }
        }

        /// <summary>
        /// During shutdown nothing is released; otherwise the held ref count is dropped along with
        /// the object.
        /// </summary>
        private void OnDestroy()
        {
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }
            this.RemoveAtlas();
        }

        /// <summary>
        /// args is [spriteName, cb, callerArgs] from SetAtlas. A reply whose asset is not a
        /// GameObject reports false.
        /// </summary>
        private void CbLoadAtlasFinish(AssetData assetData, AssetException exception, object[] args)
        {
            // The uri is recorded only when the result is applied; a stale reply leaves it as is.
            this._loading = false;
            string text = args[0] as string;
            AssignAtlasCtrl.CompleteCallback completeCallback = args[1] as AssignAtlasCtrl.CompleteCallback;
            object[] arg = args[2] as object[];
            if (assetData != null)
            {
                GameObject gameObject = assetData.Asset as GameObject;
                if (gameObject == null)
                {
                    Log.Error("AssignAtlasToSprite : gameobject error because exception :\n{0} not load.", new object[]
                    {
                        text
                    });
                    if (completeCallback != null)
                    {
                        completeCallback(false, arg);
                    }
                    return;
                }
                UIAtlas component = gameObject.GetComponent<UIAtlas>();
                // Applied only if this component is not destroyed (Unity's overloaded comparison
                // makes a destroyed component equal null), the prefab has a UIAtlas, and both
                // atlas and sprite name match the latest request. Example: SetAtlas for atlas a,
                // then for atlas b before a's reply. The reply for a fails the name check and is
                // dropped without a callback or ref count; only b's reply is applied.
                if (this != null && component != null && this.Ready && this._curAssignData != null && this._curAssignData.atlasName == component.name && this._curAssignData.spriteName == text)
                {
                    this._assetUri = assetData.Uri;
                    this.Atlas = component;
                    this.SpriteName = text;
                    // Raised once per applied reply and paired with the single decrease in
                    // RemoveAtlas.
                    SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount(this._assetUri);
                    // Clearing the request makes any later duplicate reply fail the match and be
                    // ignored.
                    this._curAssignData = null;
                    if (completeCallback != null)
                    {
                        completeCallback(true, arg);
                    }
                }
            }
            else
            {
                if (completeCallback != null)
                {
                    completeCallback(false, arg);
                }
                Log.Warn("AssignAtlasToSprite : load error because exception :\n{0}", new object[]
                {
                    exception.Message
                });
            }
        }

        /// <summary>
        /// The bg column supplies both the atlas name and the sprite name, and isCg picks the cg
        /// directory over the bg directory. With a missing table or row the error is logged and cb
        /// is never called.
        /// </summary>
        public static void PreloadBgAtlasById(int id, AssignAtlasCtrl.CompleteCallback cb, params object[] args)
        {
            BackgroundDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BackgroundDesignTable>();
            if (designTable == null)
            {
                Log.Error(string.Format("AssignAtlasToSprite : The bg table is not loaded.", new object[0]), new object[0]);
                return;
            }
            BackgroundDesignData designData = designTable.GetDesignData(id);
            if (designData == null)
            {
                Log.Error("AssignAtlasToSprite : The bg row data is null, please check data({0}).", new object[]
                {
                    id
                });
                return;
            }
            string bg = designData.bg;
            string bg2 = designData.bg;
            if (designData.isCg)
            {
                AssignAtlasCtrl.PreloadAtlas(GuiPathDefine.CGROOT, bg, bg2, cb, args);
            }
            else
            {
                AssignAtlasCtrl.PreloadAtlas(GuiPathDefine.BGROOT, bg, bg2, cb, args);
            }
        }

        /// <summary>
        /// Icons name their atlas and sprite separately, always under ICONROOT. A missing table or
        /// row is logged, and cb is not called.
        /// </summary>
        public static void PreloadIconAtlasById(int id, AssignAtlasCtrl.CompleteCallback cb, params object[] args)
        {
            IconDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<IconDesignTable>();
            if (designTable == null)
            {
                Log.Error(string.Format("AssignAtlasToSprite : The icon table is not loaded.", new object[0]), new object[0]);
                return;
            }
            IconDesignData designData = designTable.GetDesignData(id);
            if (designData == null)
            {
                Log.Error("AssignAtlasToSprite : The icon row data is null, please check data({0}).", new object[]
                {
                    id
                });
                return;
            }
            string atlasName = designData.atlasName;
            string iconName = designData.iconName;
            AssignAtlasCtrl.PreloadAtlas(GuiPathDefine.ICONROOT, atlasName, iconName, cb, args);
        }

        /// <summary>
        /// Unlike the preload version, a missing table or row also blanks the shown sprite; cb is
        /// not called.
        /// </summary>
        public void SetBgAtlasById(int id, AssignAtlasCtrl.CompleteCallback cb = null, params object[] args)
        {
            BackgroundDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BackgroundDesignTable>();
            if (designTable == null)
            {
                Log.Error(string.Format("AssignAtlasToSprite : The bg table is not loaded.", new object[0]), new object[0]);
                this.Atlas = null;
                this.SpriteName = string.Empty;
                return;
            }
            BackgroundDesignData designData = designTable.GetDesignData(id);
            if (designData == null)
            {
                Log.Error("AssignAtlasToSprite : The bg row data is null, please check data({0}).", new object[]
                {
                    id
                });
                this.Atlas = null;
                this.SpriteName = string.Empty;
                return;
            }
            string bg = designData.bg;
            string bg2 = designData.bg;
            // For a row with bg forest and isCg false, this calls SetAtlas(BGROOT, "forest",
            // "forest").
            if (designData.isCg)
            {
                this.SetAtlas(GuiPathDefine.CGROOT, bg, bg2, cb, args);
            }
            else
            {
                this.SetAtlas(GuiPathDefine.BGROOT, bg, bg2, cb, args);
            }
        }

        /// <summary>
        /// Same lookup as PreloadIconAtlasById, but it applies the result through SetAtlas and
        /// blanks the sprite on a missing table or row.
        /// </summary>
        public void SetIconAtlasById(int id, AssignAtlasCtrl.CompleteCallback cb = null, params object[] args)
        {
            IconDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<IconDesignTable>();
            if (designTable == null)
            {
                Log.Error(string.Format("AssignAtlasToSprite : The icon table is not loaded.", new object[0]), new object[0]);
                this.Atlas = null;
                this.SpriteName = string.Empty;
                return;
            }
            IconDesignData designData = designTable.GetDesignData(id);
            if (designData == null)
            {
                Log.Error("AssignAtlasToSprite : The icon row data is null, please check data({0}).", new object[]
                {
                    id
                });
                this.Atlas = null;
                this.SpriteName = string.Empty;
                return;
            }
            string atlasName = designData.atlasName;
            string iconName = designData.iconName;
            this.SetAtlas(GuiPathDefine.ICONROOT, atlasName, iconName, cb, args);
        }
    }
}
