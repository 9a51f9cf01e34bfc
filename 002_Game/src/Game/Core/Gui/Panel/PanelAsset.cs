/*
 * Tracks one panel prefab: the uri to load it from, and the loaded AssetData on which it holds
 * exactly one reference count. SetPanelLoaded releases any earlier asset before taking a reference
 * on the new one, and UnloadPanel gives the reference back once and forgets the data. A clone
 * takes its own reference, so each copy must be unloaded on its own.
 */
using UnityEngine;

using Game.Core.Common;
using Game.Core.Asset;

namespace Game.Core.Gui.Panel
{
    public sealed class PanelAsset
    {
        #region Constructor

        public PanelAsset( string panelName )
        {
            PanelName = panelName;

            _panelToLoad = null;
            _panelLoaded = null;
        }

        #endregion //Constructor



        #region Public Properities

        public string PanelName
        {
            get;
            private set;
        }

        #endregion //Public Properties

        #region Public Methods

        public void SetPanelToLoad( AssetUri panelUri )
        {
            _panelToLoad = panelUri;
        }
        
        /// <summary>
        /// Loading again releases the previous reference first, so the object never holds more than
        /// one.
        /// </summary>
        public void SetPanelLoaded( AssetData panelData )
        {
            if ( IsPanelLoaded() )
            {
                UnloadPanel();
            }

            SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount( panelData );
            _panelLoaded = panelData;
        }

        public AssetUri GetPanelToLoad()
        {
            return _panelToLoad;
        }
        
        public AssetData GetPanelLoaded()
        {
            return _panelLoaded;
        }
        
        public bool IsPanelLoaded()
        {
            return ( _panelLoaded != null );
        }
        
        /// <summary>
        /// Calling it twice is harmless: the second call finds nothing loaded and returns.
        /// </summary>
        public void UnloadPanel()
        {
            if ( !IsPanelLoaded() )
            {
                return;
            }

            SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount( _panelLoaded );
            _panelLoaded = null;
        }

        /// <summary>
        /// SetPanelLoaded adds a second reference for the clone. For example, a count of 1 becomes
        /// 2, and each copy's UnloadPanel brings it down by one.
        /// </summary>
        public PanelAsset Clone()
        {
            PanelAsset clonePanelAsset = new PanelAsset( PanelName );

            AssetUri panelUri = GetPanelToLoad();
            if ( panelUri != null )
            {
                clonePanelAsset.SetPanelToLoad( panelUri );
            }

            AssetData panelData = GetPanelLoaded();
            if ( panelData != null )
            {
                clonePanelAsset.SetPanelLoaded( panelData );
            }

            return clonePanelAsset;
        }

        #endregion

        #region Members

        private AssetUri _panelToLoad;
        private AssetData _panelLoaded;

        #endregion
    }
}
