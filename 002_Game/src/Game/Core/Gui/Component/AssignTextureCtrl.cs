/*
 * Loads a texture through the asset manager and shows it on the UITexture of the same GameObject,
 * holding one reference count on the asset it shows. SetTexture releases the current reference,
 * records the request in _curAssignData, then asks AssetsManager either to load by path and name
 * or to download a file. CbLoadTextureFinish takes a result only if it matches the pending
 * request: it records the uri, adds a reference and runs the caller's callback. RemoveTexture and
 * EnforceDeleteTexture give that reference back. The static preload methods only warm the asset
 * and run the callback, and the Bg and Icon helpers turn a design-table id into a file name. Awake
 * must run first: until it sets Ready, SetTexture records the request but starts no load.
 */
using UnityEngine;
using System;

using TitanUtil;

using Game.Core.Common;
using Game.Core.Asset;
using Game.Core.Form;
using Game.Form.Table;
using Game.Form.Row;

namespace Game.Core.Gui.Component
{
    public class AssignTextureCtrl : MonoBehaviour
    {
        #region Public

        /// <summary>
        /// Receives the same args array the caller passed to the load or preload call, unchanged.
        /// </summary>
        public delegate void CompleteCallback( object[] args );

        #endregion //Public



        #region Public Members

        public Texture Texture
        {
            // Falls back in order: the UITexture's own mainTexture, then the material's
            // mainTexture, then null.
            get
            {
                if ( _uiTexture.mainTexture != null )
                {
                    return _uiTexture.mainTexture;
                }

                if ( Material != null )
                {
                    return Material.mainTexture;
                }

                return null;
            }

            set
            {
                // Assigns only on change, so setting the same texture again does not touch the
                // UITexture.
                if ( _uiTexture.mainTexture != value )
                {
                    _uiTexture.mainTexture = value;
                }
            }
        }

        public Material Material
        {
            get
            {
                return _uiTexture.material;
            }

            set
            {
                if ( _uiTexture.material != value )
                {
                    _uiTexture.material = value;
                }
            }
        }
        
        public Shader Shader
        {
            // A material's shader wins. Otherwise the UITexture's shader is looked up by name
            // "Unlit/Transparent Colored" the first time it is found null, and is kept from then
            // on.
            get
            {
                if ( Material != null )
                {
                    return Material.shader;
                }

                if ( _uiTexture.shader == null )
                {
                    _uiTexture.shader = Shader.Find( "Unlit/Transparent Colored" );
                }

                return _uiTexture.shader;
            }

            set
            {
                if ( _uiTexture.shader != value )
                {
                    _uiTexture.shader = value;
                }
            }
        }

        public bool Ready
        {
            // False until Awake has run, and every load and release path checks it first.
            get
            {
                return _ready;
            }
        }

        #endregion //Public Members



        #region Public Methods

        /// <summary>
        /// Starts a load without assigning it to any control. cb and args go in as two extra
        /// arguments, which CbPreloadTextureFinish reads back as args[0] and args[1].
        /// </summary>
        public static void PreloadTexture( string path,
                                           string textureName,
                                           CompleteCallback cb,
                                           params object[] args )
        {
            AssetUri assetUri = new AssetUri( path,
                                              textureName,
                                              TypeControl.Texture );
            SingletonBase<AssetsManager>.Instance.GetObject( assetUri,
                                                             CbPreloadTextureFinish,
                                                             cb,
                                                             args );
        }

        public void SetTexture( string path,
                                string textureName,
                                string ext,
                                bool download,
                                CompleteCallback cb = null,
                                params object[] args )
        {
            // Asking for the texture that is already shown returns at once, and cb is not invoked
            // in that case. For example, a second SetTexture(..., "sky", ...) after "sky" has
            // finished loading does nothing.
            if (Texture != null && Texture.name == textureName)
            {
                return;
            }
            // The reference on the old asset is given up before the new request replaces
            // _curAssignData.
            RemoveTexture();

            // Replacing the pending request makes the callback of any earlier, still running load
            // for another name fall through without effect.
            _curAssignData = new AssignTextureData();
            _curAssignData.path = path;
            _curAssignData.textureName = textureName;
            _curAssignData.cb = cb;
            _curAssignData.args = args;

            if ( Ready )
            {
                if ( !download )
                {
                    // ext must not be null, since Equals is called on it. An empty ext uses the
                    // three-argument AssetUri, and any other value is passed on as the extension.
                    AssetUri assetUri = ext.Equals( String.Empty ) ?
                                        new AssetUri( path,
                                                      textureName,
                                                      TypeControl.Texture ) :
                                        new AssetUri( path,
                                                      textureName,
                                                      TypeControl.Texture,
                                                      ext );
                    // textureName is the last extra argument, after cb and args, so the completion
                    // callback can read it back from args[args.Length - 1].
                    SingletonBase<AssetsManager>.Instance.GetObject( assetUri,
                                                                     CbLoadTextureFinish,
                                                                     cb,
                                                                     args,
                                                                     textureName );
                }
                else
                {
                    // The download location is a single string. For example, path "bg", name "sky"
                    // and ext ".jpg" give "bg/sky.jpg". With an empty ext the default file
                    // extension for textures is appended instead.
                    string location = String.Format( "{0}/{1}{2}",
                                                      path,
                                                      textureName,
                                                      ext.Equals( String.Empty ) ?
                                                      TypeControl.TypeToFileExt( TypeControl.Texture ) :
                                                      ext );
                    AssetUri assetUri = new AssetUri( location,
                                                      textureName,
                                                      TypeControl.Texture );
                    SingletonBase<AssetsManager>.Instance.GetDownloadFile( assetUri,
                                                                           CbLoadTextureFinish,
                                                                           cb,
                                                                           args,
                                                                           textureName );
                }

                _loading = true;
            }
        }

        public void RemoveTexture()
        {
            // Does nothing before Awake or while the game is shutting down.
            if ( !Ready )
            {
                return;
            }

            if ( GameRuntime.IsShuttingDown )
            {
                return;
            }

            Texture = null;
            // Only a uri recorded by a successful load holds a reference. Clearing it afterwards
            // makes a second call release nothing.
            if ( _assetUri != String.Empty )
            {
                SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount( _assetUri );
            }
            _assetUri = String.Empty;
        }

        /// <summary>
        /// Like RemoveTexture, but it asks the manager to release the asset outright instead of
        /// lowering its count, and it still runs during shutdown.
        /// </summary>
        public void EnforceDeleteTexture()
        {
            if ( !Ready )
            {
                return;
            }

            Texture = null;
            if ( _assetUri != String.Empty )
            {
                SingletonBase<AssetsManager>.Instance.EnforceReleaseAsset( _assetUri );
            }
            _assetUri = String.Empty;
        }

        #region Extensions

        // Bg.
        public static void PreloadBgTextureById( int id,
                                                 CompleteCallback cb,
                                                 params object[] args )
        {
            // Looks up the background row for the id and preloads its bg name from the background
            // root. If the table or the row is missing, it logs and returns without calling cb.
            BackgroundDesignTable bgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BackgroundDesignTable>();
            if ( bgTable == null )
            {
                Log.Error( String.Format( "AssignTextureCtrl : The bg table is not loaded." ) );
                return;
            }

            BackgroundDesignData bgData = bgTable.GetDesignData( id );
            if ( bgData == null )
            {
                Log.Error( "AssignTextureCtrl : The bg row data is null, please check data({0})." ,
                           id );
                return;
            }

            PreloadTexture( GuiPathDefine.BGSOURCEROOT,
                            bgData.bg,
                            cb,
                            args );
        }

        public void SetBgTextureById( int id,
                                      CompleteCallback cb,
                                      params object[] args )
        {
            // If the table or the row is missing, the shown texture is cleared and cb is never
            // called. Otherwise this is SetTexture from the background root with the default
            // extension and no download.
            BackgroundDesignTable bgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BackgroundDesignTable>();
            if ( bgTable == null )
            {
                Log.Error( String.Format( "AssignTextureCtrl : The bg table is not loaded." ) );
                Texture = null;
                return;
            }

            BackgroundDesignData bgData = bgTable.GetDesignData( id );
            if ( bgData == null )
            {
                Log.Error( "AssignTextureCtrl : The bg row data is null, please check data({0})." ,
                           id );
                Texture = null;
                return;
            }

            SetTexture( GuiPathDefine.BGSOURCEROOT,
                        bgData.bg,
                        string.Empty,
                        false,
                        cb,
                        args );
        }

        // Icon.
        public static void PreloadIconTextureById( int id,
                                                   CompleteCallback cb,
                                                   params object[] args )
        {
            // Same as the background preload, but it uses the icon table, the row's iconName and
            // the icon root.
            IconDesignTable bgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<IconDesignTable>();
            if ( bgTable == null )
            {
                Log.Error( String.Format( "AssignTextureCtrl : The icon table is not loaded." ) );
                return;
            }

            IconDesignData bgData = bgTable.GetDesignData( id );
            if ( bgData == null )
            {
                Log.Error( "AssignTextureCtrl : The icon row data is null, please check data({0})." ,
                           id );
                return;
            }

            PreloadTexture( GuiPathDefine.ICONSOURCEROOT,
                            bgData.iconName,
                            cb,
                            args );
        }

        public void SetIconTextureById( int id,
                                        CompleteCallback cb,
                                        params object[] args )
        {
            // Same as SetBgTextureById, but it uses the icon table and root. A failed lookup
            // clears the shown texture without running cb.
            IconDesignTable bgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<IconDesignTable>();
            if ( bgTable == null )
            {
                Log.Error( String.Format( "AssignTextureCtrl : The icon table is not loaded." ) );
                Texture = null;
                return;
            }

            IconDesignData bgData = bgTable.GetDesignData( id );
            if ( bgData == null )
            {
                Log.Error( "AssignTextureCtrl : The icon row data is null, please check data({0})." ,
                           id );
                Texture = null;
                return;
            }

            SetTexture( GuiPathDefine.ICONSOURCEROOT,
                        bgData.iconName,
                        string.Empty,
                        false,
                        cb,
                        args );
        }

        #endregion //Extensions

        #endregion //Public Methods



        #region Unity

        private void Awake()
        {
            // An inspector-assigned UITexture is kept. Otherwise it is fetched from this
            // GameObject. Ready becomes true even when none is found, and that case is only
            // logged.
            if ( _uiTexture == null )
            {
                _uiTexture = gameObject.GetComponent<UITexture>();

                if ( _uiTexture == null )
                {
                    Log.Error( "This gameobject ({0}) dones't has UITexture" ,
                               name );
                }
            }
            _assetUri = String.Empty;
            _loading = false;
            _ready = true;
        }

        private void Start()
        {
            
        }

        private void Update()
        {
        }

        #endregion //Unity



        #region Private Methods

        /// <summary>
        /// A result whose name no longer matches the current request is ignored, so a slow older
        /// load cannot overwrite a newer one. Its uri is not recorded in _assetUri.
        /// </summary>
        private void CbLoadTextureFinish( AssetData assetData,
                                          AssetException exception,
                                          params object[] args )
        {
            // Cleared whether the load succeeded or failed.
            _loading = false;

            if ( assetData != null )
            {
                Texture texture = assetData.Asset as Texture;

                string textureName = ( string ) args[ args.Length - 1 ];

                // Unity's overloaded comparison makes this null once the component has been
                // destroyed, so a result arriving after destruction is dropped.
                if ( this != null &&
                     texture != null &&
                     Ready &&
                     _curAssignData != null &&
                     _curAssignData.textureName == textureName )
                {
                    // The uri is recorded together with the increment, so RemoveTexture later
                    // releases exactly this one reference.
                    _assetUri = assetData.Uri;
                    Texture = texture;
                    SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount( _assetUri );

                    if ( _curAssignData.cb != null )
                    {
                        _curAssignData.cb( _curAssignData.args );
                    }

                    // Clearing the request means a second result for the same name is ignored.
                    _curAssignData = null;
                }
            }
            else
            {
                // On failure the exception is expected to be non-null, and neither the pending
                // request nor its callback is touched.
                Log.Error( "AssignTextureCtrl : load error because exception :\n{0}" ,
                           exception.Message );
            }
        }

        private static void CbPreloadTextureFinish( AssetData assetData,
                                                    AssetException exception,
                                                    params object[] args )
        {
            if ( assetData != null )
            {
                // Unpacks the two values PreloadTexture passed as extra arguments. The callback
                // runs only when the asset loaded.
                CompleteCallback cb = args[ 0 ] as CompleteCallback;
                object[] cbArgs = args[ 1 ] as object[];

                if ( cb != null )
                {
                    cb( cbArgs );
                }
            }
            else
            {
                Log.Error( "AssignTextureCtrl : load error because exception :\n{0}" ,
                           exception.Message );
            }
        }

        #endregion //Private Methods



        #region Members        

        // Inspector.
        [SerializeField]
        private UITexture _uiTexture;
        
        // Class.
        private string _assetUri;
        /// <summary>
        /// Set when a load starts and cleared when its result arrives, whether it succeeded or
        /// failed.
        /// </summary>
        private bool _loading;
        private bool _ready;

        /// <summary>
        /// The request waiting for its load result. It is null before the first SetTexture and
        /// after a matching result is applied.
        /// </summary>
        private AssignTextureData _curAssignData;

        #endregion
    }

    #region Private

    /// <summary>
    /// The parameters of one SetTexture request, kept until its load completes so the result can be
    /// matched by textureName.
    /// </summary>
    internal class AssignTextureData
    {
        public string path;
        public string textureName;
        public AssignTextureCtrl.CompleteCallback cb;
        public object[] args;
    }

    #endregion
}
