/*
 * Drives the camera screen's UI: it toggles between a camera view and a photo view and forwards
 * each button press as a PanelCameraEvent for an outside controller to handle. All button handlers
 * are wired once in OnPanelAwake, and the dispatcher exists from then until destroy. The public
 * methods switch which root, back button and watermark are visible, scale the photo frame, and set
 * the action toggle; the panel itself does no camera work.
 */
using UnityEngine;
using Game.Core.Event;
using Game.Core.Gui.Panel;

namespace Game.Gui.Panel
{
    public class PanelCamera : PanelBase
    {

        public EventDispatcher<PanelCameraEvent> Event
        {
            get;
            private set;
        }

        [SerializeField]
        private GameObject _cameraRoot;

        [SerializeField]
        private GameObject _photoRoot;

        [SerializeField]
        private GameObject _waterMark;

        [SerializeField]
        private UIButton _backBtn;

        [SerializeField]
        private UIButton _zoomInBtn;

        [SerializeField]
        private UIButton _zoomOutBtn;

        [SerializeField]
        private UIButton _switchBtn;

        [SerializeField]
        private UIButton _actionBtn;

        [SerializeField]
        private UIButton _shutterBtn;

        [SerializeField]
        private UIButton _galleryBtn;

        [SerializeField]
        private UIButton _shareBtn;

        [SerializeField]
        private UIToggle _actionToggle;

        [SerializeField]
        private GameObject _photoFrame;

        /// <summary>
        /// Awake creates the dispatcher before any click can be dispatched, and registers each
        /// button's handler once.
        /// </summary>
        protected override void OnPanelAwake()
        {
            Event = new EventDispatcher<PanelCameraEvent>();

            EventDelegate.Add(_backBtn.onClick, BackOnClick);
            EventDelegate.Add(_zoomInBtn.onClick, ZoomInOnClick);
            EventDelegate.Add(_zoomOutBtn.onClick, ZoomOutOnClick);
            EventDelegate.Add(_switchBtn.onClick, SwitchOnClick);
            EventDelegate.Add(_actionBtn.onClick, ActionOnClick);
            EventDelegate.Add(_shutterBtn.onClick, ShutterOnClick);
            EventDelegate.Add(_galleryBtn.onClick, GalleryOnClick);
            EventDelegate.Add(_shareBtn.onClick, ShareOnClick);



        }

        /// <summary>
        /// The switch button shows only when more than one webcam device is reported; with 0 or 1
        /// it stays hidden.
        /// </summary>
        protected override void OnPanelStart()
        {
            int camCount = WebCamTexture.devices.Length;
            if (camCount > 1)
            {
                _switchBtn.gameObject.SetActive(true);
            }
            else
            {
                _switchBtn.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// The watermark starts hidden on each enable and appears only through SetWaterMark.
        /// </summary>
        protected override void OnPanelEnable()
        {
            _waterMark.SetActive(false);
        }

        /// <summary>
        /// Resets the UIToggle on the action button's object when the panel hides, so the action
        /// state starts off next time.
        /// </summary>
        protected override void OnPanelDisable()
        {
            _actionBtn.GetComponent<UIToggle>().value = false;
        }

        protected override void OnPanelUpdate()
        {

        }

        protected override void OnPanelDestroy()
        {
            Event = null;
        }

        /// <summary>
        /// Shows the camera root and hides the photo root; BackOnClick relies on this to pick which
        /// back event to send.
        /// </summary>
        public void ActiveCameraUI()
        {
            _cameraRoot.SetActive(true);
            _photoRoot.SetActive(false);
            _backBtn.gameObject.SetActive(true);
            _waterMark.SetActive(false);
        }

        /// <summary>
        /// The photo view counterpart of ActiveCameraUI, also hiding the watermark.
        /// </summary>
        public void ActivePhotoUI()
        {
            _cameraRoot.SetActive(false);
            _photoRoot.SetActive(true);
            _backBtn.gameObject.SetActive(true);
            _waterMark.SetActive(false);
        }
        public void SetWaterMark(bool b)
        {
            _waterMark.SetActive(b);
        }

        /// <summary>
        /// Leaves the watermark as it is, unlike the two Active methods.
        /// </summary>
        public void CloseAllUI()
        {
            _cameraRoot.SetActive(false);
            _photoRoot.SetActive(false);
            _backBtn.gameObject.SetActive(false);
        }

        public void SetFrameScele(Vector3 scale)
        {
            _photoFrame.transform.localScale = scale;
        }

        /// <summary>
        /// In NGUI a grouped toggle can only be switched off when optionCanBeNone is true, so it is
        /// set before writing the value, which lets false take effect.
        /// </summary>
        public void SetActionToggle(bool action)
        {
            _actionToggle.optionCanBeNone = true;
            _actionToggle.value = action;
        }

        /// <summary>
        /// The back event depends on which root is active: camera root gives BACK_TO_VIEW and photo
        /// root gives BACK_TO_CAMERA_ROOT. With neither active, nothing is sent.
        /// </summary>
        private void BackOnClick()
        {
            if (_cameraRoot.activeSelf)
            {
                Event.Dispatch(PanelCameraEvent.BACK_TO_VIEW, new PanelCameraEvent());
            }
            else if (_photoRoot.activeSelf)
            {
                Event.Dispatch(PanelCameraEvent.BACK_TO_CAMERA_ROOT, new PanelCameraEvent());

            }


        }

        private void ZoomInOnClick()
        {
            Event.Dispatch(PanelCameraEvent.ZOOM_IN, new PanelCameraEvent());
        }

        private void ZoomOutOnClick()
        {
            Event.Dispatch(PanelCameraEvent.ZOOM_OUT, new PanelCameraEvent());
        }

        private void SwitchOnClick()
        {
            Event.Dispatch(PanelCameraEvent.SWITCH_CAMERA_SANPLE, new PanelCameraEvent());
        }

        private void ActionOnClick()
        {

            Event.Dispatch(PanelCameraEvent.CHARACTER_ACTION, new PanelCameraEvent());

        }

        private void ShutterOnClick()
        {
            Event.Dispatch(PanelCameraEvent.TAKE_PHOTO, new PanelCameraEvent());
        }

        private void GalleryOnClick()
        {
            Event.Dispatch(PanelCameraEvent.PHOTO_GALLERY, new PanelCameraEvent());
        }

        private void ShareOnClick()
        {

            Event.Dispatch(PanelCameraEvent.SHARE_PHOTO, new PanelCameraEvent());

        }
    }
}
