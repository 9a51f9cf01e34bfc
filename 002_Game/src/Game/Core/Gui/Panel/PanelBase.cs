/*
 * Abstract base for panel behaviours. It forwards Unity's Awake, Start, Update, OnEnable,
 * OnDisable and OnDestroy to abstract hooks. On enable and disable it can play a sound and it
 * registers or unregisters the panel as a top panel with PanelManager; on destroy it also removes
 * the panel by name. The PanelManager is cached in one static field shared by all panels.
 * SetParent records whether the panel sits under a scene or under another panel.
 */
using UnityEngine;

using TitanUtil;

using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Scene;

namespace Game.Core.Gui.Panel
{
    public abstract class PanelBase : MonoBehaviour
    {
        #region Life

        protected PanelBase()
        {

        }

        #endregion //Life

        #region Unity

        private void Awake()
        {
            GameRuntime.Touch();
            OnPanelAwake();
        }

        private void Start()
        {
            OnPanelStart();
        }

        private void Update()
        {
            OnPanelUpdate();
        }

        private void OnEnable()
        {
            // The sound plays before the panel registers with the manager and before the subclass
            // hook runs.
            if ( _enableAudioClip != null )
            {
                PlaySound( _enableAudioClip );
            }

            // The static cache is filled by a scene search only in Production mode. In other modes
            // registration happens only if some earlier call already filled it.
            if (_panelManager == null && GameRuntime.Mode == GameRuntimeMode.Production)
            {
                _panelManager = FindObjectOfType<PanelManager>();
            }

            if (_panelManager != null)
            {
                _panelManager.AddTopPanelWhenActive( this );
            }
            OnPanelEnable();
        }

        private void OnDisable()
        {
            // During shutdown, disabling plays no sound, leaves the manager alone and skips
            // OnPanelDisable.
            if ( GameRuntime.IsShuttingDown )
            {
                return;
            }

            if ( _disableAudioClip != null )
            {
                PlaySound( _disableAudioClip );
            }

            if (_panelManager == null && GameRuntime.Mode == GameRuntimeMode.Production)
            {
                _panelManager = FindObjectOfType<PanelManager>();
            }

            if (_panelManager != null)
            {
                _panelManager.RemoveTopPanelWhenInactive( this );
            }
            OnPanelDisable();
        }

        private void OnDestroy()
        {
            if ( GameRuntime.IsShuttingDown )
            {
                return;
            }
            
            // This uses PanelManager.Instance rather than the cached field. It unregisters the
            // panel and removes it by its GameObject name before the subclass hook runs.
            PanelManager.Instance.RemoveTopPanelWhenInactive(this);
            PanelManager.Instance.RemovePanel(name);
            OnPanelDestroy();
        }

        #endregion //Unity

        #region Public Members

        public bool IsActive
        {
            get
            {
                return gameObject.activeInHierarchy;
            }
        }

        protected SceneBase SceneParent
        {
            get;
            private set;
        }

        protected PanelBase PanelParent
        {
            get;
            private set;
        }

        #endregion //Public Members

        #region Public Methods

        public virtual void SetParent( MonoBehaviour parent )
        {
            // A scene is tried first. Setting one parent does not clear the other property. A
            // parent that is neither type only logs a warning and does not call OnParentSetted.
            bool bResolved = false;

            SceneBase parentScene = parent as SceneBase;
            if ( parentScene != null )
            {
                SceneParent = parentScene;
                bResolved = true;
            }

            if ( bResolved ) { OnParentSetted(); return; }



            PanelBase parentPanel = parent as PanelBase;
            if ( parentPanel != null )
            {
                PanelParent = parentPanel;
                bResolved = true;
            }

            if ( bResolved ) { OnParentSetted(); return; }

            Log.Warn( "This parent type({0}) is not SceneBase and not PanelBase." ,
                       parent.GetType() );
        }

        public void SetActive( bool active )
        {
            // gameObject.SetActive is called only on a real change, but OnSetActive always runs,
            // even when the state does not change.
            if ( active != gameObject.activeSelf )
            {
                gameObject.SetActive( active );
            }

            OnSetActive( active );
        }

        #endregion //Public Methods

        #region Abstract Methods

        protected abstract void OnPanelAwake();
        protected abstract void OnPanelStart();
        protected abstract void OnPanelEnable();
        protected abstract void OnPanelDisable();
        protected abstract void OnPanelUpdate();
        protected abstract void OnPanelDestroy();

        #endregion //Abstract Methods

        #region Virtual Methods

        protected virtual void OnParentSetted()
        {

        }

        protected virtual void OnSetActive( bool active )
        {

        }

        #endregion //Virtual Methods

        #region Private Methods

        private void PlaySound( AudioClip audio )
        {
            // The volume comes from the sfx preference. PlayOneShot lets clips overlap on the one
            // AudioSource taken from the listener, and nothing plays when there is no listener.
            float volume = ClientPrefs.VolumeSfx * 1f;
            if (AudioCtrl.GetListener() != null)
            {
                AudioSource src = AudioCtrl.GetListener().GetAddComponent<AudioSource>();
                src.PlayOneShot( audio, volume );
            }
        }

        #endregion //Private Methods

        #region Members

        // Inspector.
        [SerializeField]
        private AudioClip _enableAudioClip;

        [SerializeField]
        private AudioClip _disableAudioClip;

        // Unity.
        private static PanelManager _panelManager;

        #endregion
    }
}
