/*
 * Runs a dressing-room sub-scene in which the player browses owned clothes on a 3D avatar, zooms
 * and pans the view, and can switch to a camera mode that takes photos. On enable it loads the
 * design tables, builds the avatar and loads any missing panels in parallel, then shows the
 * landscape or portrait clothes panel that matches the screen orientation. Picking or previewing
 * clothes rebuilds the avatar or swaps its material, and the chosen item is sent to the server
 * when leaving or opening the shop. Camera mode asks for webcam permission, starts the AR camera,
 * hides the backgrounds and lets the avatar be dragged; photos are saved to storage and can be
 * viewed or shared through Android intents. The camera's orthographic size, kept between 0.5 and
 * 1, sets how far the camera or the model may move.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using Game.Common;
using Game.Core.Common;
using Game.Core.Gui;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Core.Form;
using Game.Core.Model.Character;
using Game.Play;
using Game.Play.Clothes;
using Game.Play.Shop;
using Game.Shop;
using Game.Interaction;
using Game.Gui.Panel;
using Game.Form.Table;
using Game.Form.Row;
using Vuforia;
using TitanUtil;
using Game.Clothes;

namespace Game.Scene.SubScene
{
    /// <summary>
    /// Scene component whose handlers are attached to the dressing-room and camera panels; most
    /// state lives in the fields of the VARIABLES region.
    /// </summary>
    public class SubSceneDressingRoom : SceneBase
    {
        [SerializeField] private Transform _centerAnchor;
        [SerializeField] private Transform _modelPos;
        [SerializeField] private Camera _camera;
        [SerializeField] private GameObject _arCamera;
        [SerializeField] private GameObject _background;
        [SerializeField] private GameObject _displayRoot;
        [SerializeField] private GameObject _photoDisplay;
        [SerializeField] private GameObject _photoBackground;
        [SerializeField] private Interaction.HomeCharCtrl _homeCharCtrl;
        /// <summary>
        /// The four model bounds are the allowed world range for the avatar root in camera mode at
        /// orthographic size 1; AdjustModelPos narrows them as the view zooms in.
        /// </summary>
        [SerializeField] private float _modelMinX = 3.8f;
        [SerializeField] private float _modelMaxX = 6.2f;
        [SerializeField] private float _modelMinY = -0.85f;
        [SerializeField] private float _modelMaxY = 0.1f;
        /// <summary>
        /// Compared in CheckSystemInfo with SystemInfo.systemMemorySize, which Unity reports in
        /// megabytes.
        /// </summary>
        [SerializeField] private int _ramThreshold = 512;      // lower than this is a low end device
        [SerializeField] private int _cpuThreshold = 2;        // lower than this is a low end device

        /// <summary>
        /// Write-only, set from outside; EnableCamera and CameraBackOnClick call SetActive on it,
        /// so it must be assigned before camera mode is used.
        /// </summary>
        public GameObject BackgroundDeco { set { _backgroundDeco = value; } }

        /// <summary>
        /// Taken from the home scene in ShopOnClick; ChangeClothes uses it only while _shopOpen is
        /// true.
        /// </summary>
        private ShopCtrl _sc;
        /// <summary>
        /// True from the shop's openedCb to its doneCb; it stops OnSceneUpdate from swapping panels
        /// on rotation and makes ChangeClothes hand each rebuilt avatar to the shop.
        /// </summary>
        private bool _shopOpen = false;
        /// <summary>
        /// Full path of the last photo saved by SavePicture; ViewPhoto and SharePhoto build their
        /// file URI from it.
        /// </summary>
        private string _filePath = string.Empty;
        /// <summary>
        /// Caches the starting background x, camera position and model position, which later act as
        /// clamp centres and reset targets.
        /// </summary>
        protected override void OnSceneAwake()
        {
            SceneName = "dressing_room";
            _oriBackgroundX = _background.transform.position.x;
            if (_camera != null) {
                _oriCameraPos = _camera.transform.position;
            }
            if (_modelPos != null) {
                _oriModelPos = _modelPos.transform.position;
            }
        }

        protected override void OnSceneStart()
        {
        }

        /// <summary>
        /// Each frame handles three jobs: panel swapping on rotation, dragging the avatar in camera
        /// mode, and a gyro-driven background shift.
        /// </summary>
        protected override void OnSceneUpdate()
        {
            // _orientation is updated here, so SetUIOrientation runs once per rotation rather than
            // every frame; camera mode and an open shop suppress it.
            if (!_cameraMode && Screen.orientation != _orientation && !_shopOpen) {
                _orientation = Screen.orientation;
                SetUIOrientation();
            }
            if (_cameraMode) {
                Vector3 screenPos;
                // A drag starts only when the touch lands on the avatar (CollisionDetect returns a
                // part other than NONE); _offset keeps the distance between the touch point and
                // the model so it does not jump under the finger.
                if (GameInputHelper.IsTouchDown() && _reactionCtrller.CollisionDetect() != TouchPartDefine.NONE) {
                    screenPos = GameInputHelper.GetScreenPosition();
                    // z sets the depth in front of the camera for ScreenToWorldPoint.
                    screenPos.z = 1f;
                    _oriPos = _camera.ScreenToWorldPoint(screenPos);
                    _offset = _oriPos - _modelPos.transform.localPosition;
                    _moveModel = true;
                }
                if (GameInputHelper.IsTouchUp() && _moveModel) {
                    _moveModel = false;
                }
                // While held, the model follows the touch minus the stored offset, keeps its own
                // depth, and is then clamped by AdjustModelPos to the zoom-dependent bounds.
                if (GameInputHelper.IsKeepingTouch() && _moveModel) {
                    screenPos = GameInputHelper.GetScreenPosition();
                    screenPos.z = 1f;
                    Vector3 newPos = _camera.ScreenToWorldPoint(screenPos) - _offset;
                    newPos.z = _modelPos.transform.position.z;
                    _modelPos.transform.position = newPos;
                    AdjustModelPos();
                }
            }
            // Gyro rotation rate around y, scaled by 0.01, is added every frame and the result is
            // clamped to within 0.2 of the start x; a steady 2 rad/s moves it 0.02 per frame and
            // hits the limit after ten frames.
            if (_background.activeSelf) {
                Vector3 newPos = _background.transform.position + new Vector3(Input.gyro.rotationRate.y * 0.01f, 0, 0);
                newPos.x = Mathf.Clamp(newPos.x, _oriBackgroundX - 0.2f, _oriBackgroundX + 0.2f);
                _background.transform.position = newPos;
            }
        }

        /// <summary>
        /// Resets the view to the cached camera position at full size 1, then copies the player's
        /// equipped item and clothes ids into the selection fields that browsing will change.
        /// </summary>
        protected override void OnSceneEnabled()
        {
            _orientation = Screen.orientation;
            _camera.transform.position = _oriCameraPos;
            _camera.orthographicSize = 1f;

            PlayerClothes clothes = Player.Instance.PlayerClothes;
            _curItemId = clothes.CurClothesItemId;
            _curClothesId = Player.Instance.PlayerCommonInfo.ClothesId;
            // Must run before LoadAssets, because LoadCharAvg reads _charTable and _clothesTable.
            GetDesign();
            StartCoroutine(LoadAssets());
            // The HasListener check keeps repeated enables from registering ClothesOnUpdate twice.
            if (!clothes.Event.HasListener(ClothesEventType.CLOTHES_UPDATE, ClothesOnUpdate)) {
                clothes.Event.AddListener(ClothesEventType.CLOTHES_UPDATE, ClothesOnUpdate);
            }
            SceneGlobal.Instance.Event.AddListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        /// <summary>
        /// Undoes the listeners added on enable and hides the panels; panel references are kept, so
        /// the next LoadAssets skips reloading them while OnPanelLoaded registers their handlers
        /// again.
        /// </summary>
        protected override void OnSceneDisabled()
        {
            if (_landscapeUI != null) {
                RemovePanelEventListener(_landscapeUI);
                _landscapeUI.SetActive(false);
            }
            if (_portraitUI != null) {
                RemovePanelEventListener(_portraitUI);
                _portraitUI.SetActive(false);
            }
            if (_cameraUI != null) {
                RemoveCameraEventListener();
                _cameraUI.SetActive(false);
            }

            PlayerClothes clothes = Player.Instance.PlayerClothes;
            clothes.Event.RemoveListener(ClothesEventType.CLOTHES_UPDATE, ClothesOnUpdate);
            SceneGlobal.Instance.Event.RemoveListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        /// <summary>
        /// Clearing the panel references makes the next LoadAssets load both dressing-room panels
        /// again.
        /// </summary>
        protected override void OnSceneDestroy()
        {
            _landscapeUI = null;
            _portraitUI = null;
        }

        /// <summary>
        /// Allows portrait auto-rotation while this sub-scene is shown; CloseSubScene turns it off
        /// again.
        /// </summary>
        protected override void OnSceneSwitched()
        {
            EnableRotatePortrait();
        }

        /// <summary>
        /// Destroys the avatar, locks rotation back to landscape and sets IsDone.
        /// </summary>
        public void CloseSubScene()
        {
            if (_charCtrller != null) {
                Destroy(_charCtrller.gameObject);
            }
            DisableRotatePortrait();
            IsDone = true;
        }

        public CharCtrl GetCharCtrller()
        {
            return _charCtrller;
        }

        public ReactionController GetReactionCtrller()
        {
            return _reactionCtrller;
        }

        public Interaction.HomeCharCtrl GetHomeCharCtrl()
        {
            return _homeCharCtrl;
        }

        /// <summary>
        /// Landscape orientations show panel_dressing_room_1 and portrait ones
        /// panel_dressing_room_2, each refreshed with the clothes list, the current selection
        /// marked and the info area hidden; other orientation values change nothing. Both panel
        /// fields must already be assigned.
        /// </summary>
        private void SetUIOrientation()
        {
            if (_cameraMode) {
                return;
            }
            switch (_orientation) {
                case ScreenOrientation.LandscapeLeft:
                case ScreenOrientation.LandscapeRight:
                    SingletonBase<PanelManager>.Instance.SwitchPanel("panel_dressing_room_1");
                    _landscapeUI.SetClothesList(Player.Instance.PlayerClothes.ClothesList, _curItemId);
                    _landscapeUI.ActiveInfoUI(false);
                    break;
                case ScreenOrientation.Portrait:
                case ScreenOrientation.PortraitUpsideDown:
                    SingletonBase<PanelManager>.Instance.SwitchPanel("panel_dressing_room_2");
                    _portraitUI.SetClothesList(Player.Instance.PlayerClothes.ClothesList, _curItemId);
                    _portraitUI.ActiveInfoUI(false);
                    break;
            }
        }

        private void EnableRotatePortrait()
        {
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
        }

        /// <summary>
        /// Turns off portrait auto-rotation for views that only support landscape.
        /// </summary>
        private void DisableRotatePortrait()
        {
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            ScreenOrientation curOrient = Screen.orientation;
            if (curOrient == ScreenOrientation.Portrait || curOrient == ScreenOrientation.PortraitUpsideDown) {
                Screen.orientation = ScreenOrientation.LandscapeLeft;        // change to other orientation for ui update
            }
            // AutoRotation hands control back to the device sensor, now limited to the
            // orientations still allowed.
            Screen.orientation = ScreenOrientation.AutoRotation;
        }

        /// <summary>
        /// Reverses EnableCamera: touch particles back on, landscape panel shown, portrait allowed,
        /// backgrounds shown, AR camera off, model returned to its cached position, zoom reset and
        /// animation resumed, since ActionOnClick or the low-end check may have paused it. The ESC
        /// handler also calls it with a null event.
        /// </summary>
        private void CameraBackOnClick(PanelCameraEvent e)
        {
            SceneGlobal.Instance.SetTouchParticleActive(true);
            _cameraMode = false;
            SingletonBase<PanelManager>.Instance.SwitchPanel("panel_dressing_room_1");
            EnableRotatePortrait();
            _background.SetActive(true);
            _backgroundDeco.SetActive(true);
            _arCamera.SetActive(false);
            _modelPos.transform.position = _oriModelPos;
            _camera.orthographicSize = 1f;
            _charCtrller.Animator.enabled = true;
        }

        /// <summary>
        /// Leaves the photo preview for the live camera view and restores the zoom that SavePicture
        /// stored before resetting it to 1 for the preview.
        /// </summary>
        private void PhotoBackOnClick(PanelCameraEvent e)
        {
            _cameraUI.ActiveCameraUI();
            _displayRoot.gameObject.SetActive(false);
            _camera.orthographicSize = _tempOrthoSize;
        }

        /// <summary>
        /// Each click shrinks the orthographic size by 0.1; once the size is at or below 0.5 the
        /// click sets it to 0.5 and returns. The model is then clamped, since zooming in tightens
        /// its bounds.
        /// </summary>
        private void CameraZoomInOnClick(PanelCameraEvent e)
        {
            if (_camera.orthographicSize <= 0.5f) {
                _camera.orthographicSize = 0.5f;
                return;
            }
            _camera.orthographicSize -= 0.1f;
            AdjustModelPos();
        }

        /// <summary>
        /// Mirror of zoom in with a ceiling of 1; the model is clamped again after each step.
        /// </summary>
        private void CameraZoomOutOnClick(PanelCameraEvent e)
        {
            if (_camera.orthographicSize >= 1f) {
                _camera.orthographicSize = 1f;
                return;
            }
            _camera.orthographicSize += 0.1f;
            AdjustModelPos();
        }

        /// <summary>
        /// Ignored while a photo is being saved or when no webcam was found; otherwise front or
        /// default switches to back and back switches to front, each through a full stop, deinit
        /// and init before restarting with continuous autofocus.
        /// </summary>
        private void SwitchOnClick(PanelCameraEvent e)
        {
            if (_isSaving || _camDevices.Length < 1) {
                return;
            }
            if (CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_FRONT ||
                CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_DEFAULT) {
                CameraDevice.Instance.Stop();
                CameraDevice.Instance.Deinit();
                CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK);
            } else if (CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_BACK) {
                CameraDevice.Instance.Stop();
                CameraDevice.Instance.Deinit();
                CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_FRONT);
            }
            CameraDevice.Instance.Start();
            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
        }

        /// <summary>
        /// Toggling the animator freezes or resumes the avatar's pose for the photo.
        /// </summary>
        private void ActionOnClick(PanelCameraEvent e)
        {
            _charCtrller.Animator.enabled = !_charCtrller.Animator.enabled;
        }

        /// <summary>
        /// The UI is changed before the capture starts because SavePicture reads the screen only at
        /// the end of a later frame; the _isSaving check keeps a second tap from starting a
        /// parallel save.
        /// </summary>
        private void ShutterOnClick(PanelCameraEvent e)
        {
            if (_isSaving) {
                return;
            }
            _cameraUI.CloseAllUI();
            _cameraUI.SetWaterMark(true);
            StartCoroutine(SavePicture());
        }

        private void GalleryOnClick(PanelCameraEvent e)
        {
            ViewPhoto();
        }

        private void ShareOnClick(PanelCameraEvent e)
        {
            SharePhoto();
        }

        /// <summary>
        /// The model's box shrinks as the view zooms in: scale is 1 minus the orthographic size. At
        /// size 0.7, scale is 0.3, so x is kept in 4.1 to 5.9 and y in -0.7 to -0.05; at size 1 the
        /// full serialized range applies.
        /// </summary>
        private void AdjustModelPos()
        {
            float scale = 1f - _camera.orthographicSize;
            float minX = _modelMinX + scale;
            float maxX = _modelMaxX - scale;
            float minY = _modelMinY + scale * 0.5f;
            float maxY = _modelMaxY - scale * 0.5f;
            Vector3 newPos = _modelPos.transform.position;
            newPos.x = Mathf.Clamp(newPos.x, minX, maxX);
            newPos.y = Mathf.Clamp(newPos.y, minY, maxY);
            _modelPos.transform.position = newPos;
        }

        /// <summary>
        /// Does nothing until the camera panel has been fetched; paired with
        /// RemoveCameraEventListener in OnSceneDisabled.
        /// </summary>
        private void AddCameraEventListener()
        {
            if (_cameraUI == null) {
                return;
            }
            _cameraUI.Event.AddListener(PanelCameraEvent.BACK_TO_VIEW, CameraBackOnClick);
            _cameraUI.Event.AddListener(PanelCameraEvent.BACK_TO_CAMERA_ROOT, PhotoBackOnClick);
            _cameraUI.Event.AddListener(PanelCameraEvent.ZOOM_IN, CameraZoomInOnClick);
            _cameraUI.Event.AddListener(PanelCameraEvent.ZOOM_OUT, CameraZoomOutOnClick);
            _cameraUI.Event.AddListener(PanelCameraEvent.CHARACTER_ACTION, ActionOnClick);
            _cameraUI.Event.AddListener(PanelCameraEvent.SWITCH_CAMERA_SANPLE, SwitchOnClick);
            _cameraUI.Event.AddListener(PanelCameraEvent.TAKE_PHOTO, ShutterOnClick);
            _cameraUI.Event.AddListener(PanelCameraEvent.PHOTO_GALLERY, GalleryOnClick);
            _cameraUI.Event.AddListener(PanelCameraEvent.SHARE_PHOTO, ShareOnClick);
        }

        private void RemoveCameraEventListener()
        {
            if (_cameraUI == null) {
                return;
            }
            _cameraUI.Event.RemoveListener(PanelCameraEvent.BACK_TO_VIEW, CameraBackOnClick);
            _cameraUI.Event.RemoveListener(PanelCameraEvent.BACK_TO_CAMERA_ROOT, PhotoBackOnClick);
            _cameraUI.Event.RemoveListener(PanelCameraEvent.ZOOM_IN, CameraZoomInOnClick);
            _cameraUI.Event.RemoveListener(PanelCameraEvent.ZOOM_OUT, CameraZoomOutOnClick);
            _cameraUI.Event.RemoveListener(PanelCameraEvent.CHARACTER_ACTION, ActionOnClick);
            _cameraUI.Event.RemoveListener(PanelCameraEvent.SWITCH_CAMERA_SANPLE, SwitchOnClick);
            _cameraUI.Event.RemoveListener(PanelCameraEvent.TAKE_PHOTO, ShutterOnClick);
            _cameraUI.Event.RemoveListener(PanelCameraEvent.PHOTO_GALLERY, GalleryOnClick);
            _cameraUI.Event.RemoveListener(PanelCameraEvent.SHARE_PHOTO, ShareOnClick);
        }

        #region "ENABLE CAMERA"
        /// <summary>
        /// Asks for webcam permission, starts the AR camera on the back lens and, only when that
        /// works, switches the scene into camera mode. With no devices, no permission or an
        /// exception while starting, it shows the unsupported-device message and stops without
        /// changing mode.
        /// </summary>
        private IEnumerator EnableCamera()
        {
            // Yielding on the request waits until the user answers the permission prompt.
            yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
            if (Application.HasUserAuthorization(UserAuthorization.WebCam)) {
                _gotPermission = true;
            } else {
                _gotPermission = false;
            }

            _camDevices = WebCamTexture.devices;
            if (_camDevices.Length > 0 && _gotPermission) {
                //turn on AR camera
                try {
                    _arCamera.SetActive(true);
                    CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK);
                    CameraDevice.Instance.Start();
                    CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
                } catch (System.Exception e) {
                    // failed to enable ar camera. it may be blocked by auth or not supported
                    _arCamera.SetActive(false);
                    SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.DeviceDoesntSupport);
                    yield break;
                }
            }
            if (_camDevices.Length == 0 || !_gotPermission) {
                SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.DeviceDoesntSupport);
                yield break;
            }

            // switch to camera mode
            _cameraMode = true;
            SingletonBase<PanelManager>.Instance.SwitchPanel("panel_camera");
            SingletonBase<SceneGlobal>.Instance.SetTouchParticleActive(false);
            _cameraUI.ActiveCameraUI();
            // Camera mode stays landscape-only until CameraBackOnClick allows portrait again.
            DisableRotatePortrait();
            _background.SetActive(false);
            _backgroundDeco.SetActive(false);
            _camera.orthographicSize = 1f;
            // At size 1 the clamp range is zero wide, so this puts the camera back exactly at its
            // cached position.
            AdjustCameraPos();

            CheckSystemInfo();
            // Low-end devices start with the avatar frozen, and the panel's action toggle is set
            // to match.
            if (_isLowLavelDevice) {
                _charCtrller.Animator.enabled = false;
                _cameraUI.SetActionToggle(true);
            }
            // adjust photo display to screen ratio
            float ratio;
            // ratio is the long screen side over the short one: 1920 by 1080 gives about 1.78, so
            // the photo display is scaled to about 2.13 by 1.2 and its background to about 3.56 by
            // 2.
            if (Screen.width > Screen.height) {
                ratio = (float)Screen.width / Screen.height;
            } else {
                ratio = (float)Screen.height / Screen.width;
            }
            _photoDisplay.transform.localScale = new Vector3(ratio * 1.2f, 1.2f, 1);
            _photoBackground.transform.localScale = new Vector3(ratio * 2f, 2f, 1);
            _cameraUI.SetFrameScele(new Vector3(ratio * 1.2f, 1.2f, 1));

            // The photo display stays hidden until SavePicture shows a captured image.
            _displayRoot.gameObject.SetActive(false);
        }
        #endregion

        #region "CAMERA FUNCTION"
        /// <summary>
        /// Captures the screen, writes it as PNG, then shows it in the photo preview; _isSaving is
        /// held for the whole run so the shutter and camera switch are ignored meanwhile.
        /// </summary>
        private IEnumerator SavePicture()
        {
            _isSaving = true;
            string fileName = string.Empty;
            // ReadPixels must run after rendering has finished, so the capture waits for the end
            // of the frame.
            yield return new WaitForEndOfFrame();
            Texture2D myTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            myTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            myTexture.Apply();

            string photoPath0 = "/sdcard/DCIM/";
            string photoPath1 = "/storage/sdcard0/DCIM/";
            string photoPath2 = "/storage/sdcard1/DCIM/";
            string vrPath = "VR/";
            string defaultPath = "/Pictures/";
            string filePath;
            // The first of the three DCIM folders that exists is used; if none exist the fallback
            // folder is used.
            if (Directory.Exists(photoPath0)) {
                filePath = photoPath0;
            } else if (Directory.Exists(photoPath1)) {
                filePath = photoPath1;
            } else if (Directory.Exists(photoPath2)) {
                filePath = photoPath2;
            } else {
                filePath = defaultPath;
            }

            // The timestamp in the name has one-second resolution.
            fileName = string.Format("image_{0}.png", System.DateTime.Now.ToString("yyyy_MM_dd HH-mm-ss"));
            string savePath = string.Format("{0}{1}",filePath, vrPath);
            // The VR subfolder is created if needed; if creation throws, the photo goes straight
            // into the parent folder instead.
            if (!Directory.Exists(savePath)) {
                try {
                    Directory.CreateDirectory(savePath);
                } catch (System.Exception e) {
                    savePath = filePath;
                }
            }

            // On a write failure the error is logged and shown, the saving flag is cleared and the
            // live camera UI returns, so the user can try again.
            try {
                File.WriteAllBytes(savePath + fileName, myTexture.EncodeToPNG());
            } catch (System.Exception e) {
                Log.Error("Save picture error: {0}", e.Message);
                SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.AccessFailed, null, e.Message);
                _isSaving = false;
                _cameraUI.ActiveCameraUI();
                yield break;
            }
            Refresh(savePath + fileName);
            _filePath = savePath + fileName;
            // The current zoom is stored for PhotoBackOnClick and reset to 1 so the preview quads
            // fill the view.
            _tempOrthoSize = _camera.orthographicSize;
            _camera.orthographicSize = 1f;
            // The same texture feeds both the framed photo and its enlarged background.
            _photoDisplay.renderer.material.mainTexture = myTexture;
            _photoBackground.renderer.material.mainTexture = myTexture;
            _displayRoot.gameObject.SetActive(true);

            _isSaving = false;
            _cameraUI.ActivePhotoUI();
        }

        /// <summary>
        /// A device is low end if either value is under its threshold: 4 cores with 384 MB counts,
        /// as 384 is below 512. Only this method sets the flag, and only to true.
        /// </summary>
        private void CheckSystemInfo()
        {
            if (SystemInfo.processorCount < _cpuThreshold || SystemInfo.systemMemorySize < _ramThreshold) {
                _isLowLavelDevice = true;
            }
        }

        /// <summary>
        /// Builds an Android ACTION_SEND intent carrying a file URI of the last saved photo as its
        /// stream and starts it from Unity's current activity.
        /// </summary>
        private void SharePhoto()
        {
            //create a share intent
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("parse", "file://" + _filePath);

            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string> ("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

            //activate the share intent
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            activityObject.Call("startActivity", intentObject);
        }

        /// <summary>
        /// Builds an ACTION_VIEW intent with the last saved photo as its data URI and starts it
        /// from Unity's current activity.
        /// </summary>
        private void ViewPhoto()
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_VIEW"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("parse", "file://" + _filePath);

            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string> ("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("setDataAndType", uriObject, "image/jpeg");

            //activate the view intent
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            activityObject.Call("startActivity", intentObject);
        }

        /// <summary>
        /// Constructs the named Java object with the current activity and the saved path; any
        /// exception is only logged as a warning, so SavePicture carries on.
        /// </summary>
        private void Refresh(string filename)
        {
            try {
                AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject actObj = jo.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject MyObject = new AndroidJavaObject("MediaScanUtility.MediaScanUtility", actObj, filename);
            } catch (Exception e) {
                Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// Back key steps out one level: photo preview to live camera, live camera to the room,
        /// room to closing. The handlers ignore their event argument, so null is passed.
        /// </summary>
        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            if (!gameObject.activeInHierarchy) {
                return;
            }
            if (_cameraMode) {
                if (_displayRoot.gameObject.activeSelf) {
                    PhotoBackOnClick(null);
                } else {
                    CameraBackOnClick(null);
                }
            } else {
                HomeOnClick(null);
            }
        }
        #endregion
        #region "DRESSING ROOM"
        /// <summary>
        /// The selection is sent to the server only if it differs from the equipped item; the
        /// request is waited on in a coroutine while the sub-scene closes right away.
        /// </summary>
        private void HomeOnClick(PanelDressingRoomEvent e)
        {
            if (_curItemId != Player.Instance.PlayerClothes.CurClothesItemId) {
                ClothesRpcReq req = Player.Instance.PlayerClothes.SendChangeClothesReq(_curItemId);
                StartCoroutine(WaitClothesRpcReq(req));
            }
            CloseSubScene();
        }

        /// <summary>
        /// e.Value is an index into ClothesList, which LoadAssets sorts by character id before the
        /// panels receive it, so both must use the same order. The choice is only local until
        /// HomeOnClick or the shop sends it.
        /// </summary>
        private void ClothesOnClick(PanelDressingRoomEvent e)
        {
            int index = (int)e.Value;
            ClothesBase clothes = Player.Instance.PlayerClothes.ClothesList[index];
            _curItemId = clothes.ItemId;
            _curClothesId = clothes.ClothesId;
            _landscapeUI.SetUsingClothes(index);
            _portraitUI.SetUsingClothes(index);
            StartCoroutine(ChangeClothes(Player.Instance.PlayerCommonInfo.CharId, clothes.ClothesId));
        }

        /// <summary>
        /// Same steps as camera-mode zoom, but it re-clamps the camera instead of the model.
        /// </summary>
        private void ZoomInOnClick(PanelDressingRoomEvent e)
        {
            if (_camera.orthographicSize <= 0.5f) {
                _camera.orthographicSize = 0.5f;
                return;
            }
            _camera.orthographicSize -= 0.1f;
            AdjustCameraPos();
        }

        private void ZoomOutOnClick(PanelDressingRoomEvent e)
        {
            if (_camera.orthographicSize >= 1f) {
                _camera.orthographicSize = 1f;
                return;
            }
            _camera.orthographicSize += 0.1f;
            AdjustCameraPos();
        }

        private void CameraOnClick(PanelDressingRoomEvent e)
        {
            StartCoroutine(EnableCamera());
        }

        /// <summary>
        /// Panning only works when zoomed in; at size 1 there is no room to move. The drag delta is
        /// scaled by 0.001 and subtracted, so a delta of (100, -50) moves the camera by (-0.1,
        /// 0.05) before clamping.
        /// </summary>
        private void OnDrag(PanelDressingRoomEvent e)
        {
            if (_camera.orthographicSize >= 1f) {
                return;
            }
            Vector2 delta = (Vector2)e.Value;
            Vector3 curPos = _camera.transform.position;
            Vector3 newPos = new Vector3(curPos.x - delta.x * 0.001f, curPos.y - delta.y * 0.001f, curPos.z);
            _camera.transform.position = newPos;
            AdjustCameraPos();
        }

        /// <summary>
        /// Works only when the current scene is SceneHome; otherwise the click does nothing. The
        /// shop opens with this scene's avatar and landscape is locked while it is up.
        /// </summary>
        private void ShopOnClick(PanelDressingRoomEvent e)
        {
            SceneBase curScene = SingletonBase<SceneManager>.Instance.CurScene;
            ShopId shopId = ShopId.Clothes;
            SceneHome home = curScene as SceneHome;
            if (home != null) {
                _sc = home.GetShopCtrl();
                DisableRotatePortrait();
                _sc.OpenShop(shopId, _charCtrller);
                // On close, the avatar is put back under _modelPos at its local origin, and the
                // local selection is re-applied if it is set and still owned (level above 0). A
                // clothes refresh is requested and preview events stop.
                _sc.doneCb = ()=> {
                    _shopOpen = false;
                    _charCtrller.transform.parent = _modelPos;
                    _charCtrller.transform.localPosition = Vector3.zero;
                    _landscapeUI.SetActive(true);
                    EnableRotatePortrait();
                    if (_curClothesId != 0 && Player.Instance.PlayerClothes.GetClothesLevel(_curItemId) > 0) {
                        StartCoroutine(ChangeClothes(Player.Instance.PlayerCommonInfo.CharId, _curClothesId));
                    }
                    ClothesRpcReq req = Player.Instance.PlayerClothes.SendClothesReq();
                    StartCoroutine(WaitClothesRpcReq(req));
                    Player.Instance.PlayerClothes.Event.RemoveListener(ClothesEventType.CLOTHES_PREVIEW, OnClothesPreview);
                };
                // On open, both room panels are hidden, shop previews are routed to
                // OnClothesPreview, and any pending local selection is sent to the server.
                _sc.openedCb = ()=> {
                    _shopOpen = true;
                    _portraitUI.SetActive(false);
                    _landscapeUI.SetActive(false);
                    PlayerClothes clothes = Player.Instance.PlayerClothes;
                    if (!clothes.Event.HasListener(ClothesEventType.CLOTHES_PREVIEW, OnClothesPreview)) {
                        clothes.Event.AddListener(ClothesEventType.CLOTHES_PREVIEW, OnClothesPreview);
                    }
                    if (_curItemId != clothes.CurClothesItemId) {
                        ClothesRpcReq req = clothes.SendChangeClothesReq(_curItemId);
                        StartCoroutine(WaitClothesRpcReq(req));
                    }
                };
            }
        }

        /// <summary>
        /// Here e.Value is a clothes design id, not a list index; because the shop is open,
        /// ChangeClothes passes the rebuilt avatar back to the shop.
        /// </summary>
        private void OnClothesPreview(ClothesEvent e)
        {
            int clothesId = (int)e.Value;
            int charId = Player.Instance.PlayerCommonInfo.CharId;
            StartCoroutine(ChangeClothes(charId, clothesId));
        }

        /// <summary>
        /// The camera may move up to scale = 1 minus size away from its cached position on each
        /// axis: size 0.7 allows 0.3 either way, size 1 pins it in place.
        /// </summary>
        private void AdjustCameraPos()
        {
            float scale = 1 - _camera.orthographicSize;
            float minX = _oriCameraPos.x - scale;
            float maxX = _oriCameraPos.x + scale;
            float minY = _oriCameraPos.y - scale;
            float maxY = _oriCameraPos.y + scale;
            Vector3 newPos = _camera.transform.position;
            newPos.x = Mathf.Clamp(newPos.x, minX, maxX);
            newPos.y = Mathf.Clamp(newPos.y, minY, maxY);
            _camera.transform.position = newPos;
        }

        /// <summary>
        /// Both orientation panels use this, so either panel's events reach the same handlers and
        /// share one selection.
        /// </summary>
        private void AddPanelEventListener(PanelDressingRoom panel)
        {
            panel.Event.AddListener(PanelDressingRoomEventType.HOME_ON_CLICK, HomeOnClick);
            panel.Event.AddListener(PanelDressingRoomEventType.CLOTHES_ON_CLICK, ClothesOnClick);
            panel.Event.AddListener(PanelDressingRoomEventType.ZOOM_IN_ON_CLICK, ZoomInOnClick);
            panel.Event.AddListener(PanelDressingRoomEventType.ZOOM_OUT_ON_CLICK, ZoomOutOnClick);
            panel.Event.AddListener(PanelDressingRoomEventType.CAMERA_ON_CLICK, CameraOnClick);
            panel.Event.AddListener(PanelDressingRoomEventType.ON_DRAG, OnDrag);
            panel.Event.AddListener(PanelDressingRoomEventType.SHOP_ON_CLICK, ShopOnClick);
        }

        private void RemovePanelEventListener(PanelDressingRoom panel)
        {
            panel.Event.RemoveListener(PanelDressingRoomEventType.HOME_ON_CLICK, HomeOnClick);
            panel.Event.RemoveListener(PanelDressingRoomEventType.CLOTHES_ON_CLICK, ClothesOnClick);
            panel.Event.RemoveListener(PanelDressingRoomEventType.ZOOM_IN_ON_CLICK, ZoomInOnClick);
            panel.Event.RemoveListener(PanelDressingRoomEventType.ZOOM_OUT_ON_CLICK, ZoomOutOnClick);
            panel.Event.RemoveListener(PanelDressingRoomEventType.CAMERA_ON_CLICK, CameraOnClick);
            panel.Event.RemoveListener(PanelDressingRoomEventType.ON_DRAG, OnDrag);
            panel.Event.RemoveListener(PanelDressingRoomEventType.SHOP_ON_CLICK, ShopOnClick);
        }

        /// <summary>
        /// If the selected item is still owned, only the lists are refreshed; otherwise the
        /// selection falls back to the player's equipped item and clothes, the avatar is redressed,
        /// and the lists mark the equipped item.
        /// </summary>
        private void ClothesOnUpdate(ClothesEvent e)
        {
            if (Player.Instance.PlayerClothes.GetClothesLevel(_curItemId) > 0) {
                _landscapeUI.SetClothesList(Player.Instance.PlayerClothes.ClothesList, _curItemId);
                _portraitUI.SetClothesList(Player.Instance.PlayerClothes.ClothesList, _curItemId);
            } else {
                _curItemId = Player.Instance.PlayerClothes.CurClothesItemId;
                _curClothesId = Player.Instance.PlayerCommonInfo.ClothesId;
                StartCoroutine(ChangeClothes(Player.Instance.PlayerCommonInfo.CharId, Player.Instance.PlayerCommonInfo.ClothesId));
                _landscapeUI.SetClothesList(Player.Instance.PlayerClothes.ClothesList, Player.Instance.PlayerClothes.CurClothesItemId);
                _portraitUI.SetClothesList(Player.Instance.PlayerClothes.ClothesList, Player.Instance.PlayerClothes.CurClothesItemId);
            }
        }
        #endregion
        #region "CHARACTER BUILD"
        /// <summary>
        /// Runs the avatar build and the loading of any panels not yet held as one aggregated job,
        /// mirroring its progress into Progress every frame.
        /// </summary>
        private IEnumerator LoadAssets()
        {
            CoroutineAggregator aggregator = new CoroutineAggregator();
            aggregator.AddCoroutine(LoadCharAvg(), 0);
            if (_landscapeUI == null) {
                aggregator.AddCoroutine(SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch("panel_dressing_room_1", _centerAnchor), 0);
            }
            if (_portraitUI == null) {
                aggregator.AddCoroutine(SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch("panel_dressing_room_2", _centerAnchor), 0);
            }
            if (_cameraUI == null) {
                aggregator.AddCoroutine(SingletonBase<PanelManager>.Instance.LoadPanel("panel_camera", _centerAnchor), 0);
            }
            IEnumerator itr = aggregator.ExecuteAll();
            while (itr.MoveNext()) {
                Progress = aggregator.Progress;
                yield return null;
            }
            // Set once more after the loop so the final progress value is published.
            Progress = aggregator.Progress;
            // Sorting must come before OnPanelLoaded, whose SetUIOrientation passes the list to
            // the panels whose indexes ClothesOnClick uses.
            Player.Instance.PlayerClothes.SortByCharId();
            OnPanelLoaded();
        }

        /// <summary>
        /// Fetches both panels by name, gives each the character id and item table, hides them and
        /// attaches the handlers; SetUIOrientation then shows the one matching the screen. The
        /// camera panel is only fetched and hooked, not shown.
        /// </summary>
        private void OnPanelLoaded()
        {
            string panelName = "panel_dressing_room_1";
            _landscapeUI = SingletonBase<PanelManager>.Instance.GetPanel(panelName) as PanelDressingRoom;
            _landscapeUI.SetCharId(Player.Instance.PlayerCommonInfo.CharId);
            _landscapeUI.SetDesignTable(SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>());
            _landscapeUI.gameObject.SetActive(false);
            AddPanelEventListener(_landscapeUI);

            panelName = "panel_dressing_room_2";
            _portraitUI = SingletonBase<PanelManager>.Instance.GetPanel(panelName) as PanelDressingRoom;
            _portraitUI.SetCharId(Player.Instance.PlayerCommonInfo.CharId);
            _portraitUI.SetDesignTable(SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>());
            _portraitUI.gameObject.SetActive(false);
            AddPanelEventListener(_portraitUI);
            SetUIOrientation();

            _cameraUI = SingletonBase<PanelManager>.Instance.GetPanel("panel_camera") as PanelCamera;
            AddCameraEventListener();
        }

        /// <summary>
        /// Builds the avatar from the player's character and clothes designs; if either design is
        /// missing or the build throws, no avatar is created and the coroutine ends.
        /// </summary>
        private IEnumerator LoadCharAvg()
        {
            CharacterDesignData charData = _charTable.GetDesignData(Player.Instance.PlayerCommonInfo.CharId);
            if (charData == null) {
                yield break;
            }
            ClothDesignData clothesData = _clothesTable.GetDesignData(Player.Instance.PlayerCommonInfo.ClothesId);
            if (clothesData == null) {
                yield break;
            }

            CharBuilder builder = BuildCharAvg(charData, clothesData);
            BuildCharRequest req = builder.Build();
            // The build is asynchronous, so it is polled once per frame until finished.
            while (!req.IsDone) {
                yield return null;
            }

            if (req.CharException != null) {
                Log.Error("{0}", req.CharException.ToString());
                yield break;
            }

            _charCtrller = req.CharCtrl;
            // The avatar takes the anchor's position and rotation, and becomes its child so
            // dragging the anchor moves it.
            _charCtrller.transform.parent = _modelPos;
            _charCtrller.transform.position = _modelPos.position;
            _charCtrller.transform.rotation = _modelPos.rotation;
            SetMatirial(CharPartType.Body, clothesData.cloth);

            // The ReactionController with this camera supplies the touch hit test used in
            // OnSceneUpdate.
            _reactionCtrller = _charCtrller.gameObject.AddComponent<ReactionController>();
            _reactionCtrller.SetCamera(_camera);

            // Only direct children are moved onto the anchor's layer; deeper descendants keep
            // their own layer.
            foreach (Transform child in _charCtrller.transform) {
                child.gameObject.layer = _modelPos.gameObject.layer;
            }

            _homeCharCtrl.SetCharCtrl(_charCtrller);
        }

        /// <summary>
        /// Both tables must be loaded before LoadCharAvg or ChangeClothes look up designs.
        /// </summary>
        private void GetDesign()
        {
            _charTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
            _clothesTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
        }

        /// <summary>
        /// Part and controller names derive from the model name: a model name of a gives base part
        /// a_00000_body and animator controller a_controller_00.
        /// </summary>
        private CharBuilder BuildCharAvg(CharacterDesignData charData, ClothDesignData clothesData)
        {
            CharBuilder builder = new CharBuilder(CharType.Avg, charData.avgModelName);
            builder.AddPartToBuild(CharPartType.Base, string.Format("{0}_00000_body", charData.avgModelName));
            builder.AddPartToBuild(CharPartType.Body, clothesData.model);
            builder.AddPartToBuild(CharPartType.Face, charData.avgFace);
            builder.AddPartToBuild(CharPartType.Hair, charData.avgHair);
            builder.SetAnimCtrller(string.Format("{0}_controller_00", charData.avgModelName));
            return builder;
        }

        /// <summary>
        /// Rebuilds the avatar only when the new clothes use a different body model; otherwise only
        /// the cloth material changes.
        /// </summary>
        private IEnumerator ChangeClothes(int charId, int clothesId)
        {
            CharacterDesignData charData = _charTable.GetDesignData(charId);
            ClothDesignData clothesData = _clothesTable.GetDesignData(clothesId);
            if (_charCtrller.GetPartName(CharPartType.Body) != clothesData.model) {
                // The old avatar is destroyed before the build starts.
                Destroy(_charCtrller.gameObject);
                CharBuilder builder = BuildCharAvg(charData, clothesData);
                BuildCharRequest req = builder.Build();
                while (!req.IsDone) {
                    yield return null;
                }
                // A failed build is logged and the steps below still run.
                if (req.CharException != null) {
                    Log.Error("{0}", req.CharException.ToString());
                } else {
                    _charCtrller = req.CharCtrl;
                    _charCtrller.transform.parent = _modelPos;
                    _charCtrller.transform.position = _modelPos.position;
                    _charCtrller.transform.rotation = _modelPos.rotation;

                    _reactionCtrller = _charCtrller.gameObject.AddComponent<ReactionController>();
                    _reactionCtrller.SetCamera(_camera);

                    foreach (Transform child in _charCtrller.transform) {
                        child.gameObject.layer = _modelPos.gameObject.layer;
                    }
                }
                _homeCharCtrl.SetCharCtrl(_charCtrller);
            }
            // Runs in both branches, so clothes that share a model differ only by material.
            SetMatirial(CharPartType.Body, clothesData.cloth);
            if (_shopOpen) {
                _sc.SetCharCtrl(_charCtrller);
            }
        }

        /// <summary>
        /// Skips the change when the material is already in use or the character cannot switch to
        /// that material.
        /// </summary>
        private void SetMatirial(CharPartType part, string name)
        {
            if (_charCtrller.GetMainMaterialName(part) == name || !_charCtrller.HasMaterialToAlter(part, name)) {
                return;
            }
            _charCtrller.AlterMainMaterial(part, name, true);
        }

        /// <summary>
        /// A null request means nothing was sent; otherwise the request is polled each frame, and
        /// only a timeout is acted on, by showing the message that returns to the start.
        /// </summary>
        private IEnumerator WaitClothesRpcReq(ClothesRpcReq req)
        {
            if (req == null) {
                yield break;
            }
            while (!req.IsDone) {
                yield return null;
            }
            if (req.TimeOut) {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }
        #endregion
        #region "VARIABLES"
        /// <summary>
        /// Item id chosen in the room; it may differ from the equipped item until HomeOnClick or
        /// the shop sends it.
        /// </summary>
        private int _curItemId;
        /// <summary>
        /// Clothes design id matching _curItemId, used to redress the avatar when the shop closes.
        /// </summary>
        private int _curClothesId;
        private Vector3 _oriCameraPos;
        private Vector3 _oriModelPos;
        /// <summary>
        /// World touch point where the current drag started.
        /// </summary>
        private Vector3 _oriPos;
        /// <summary>
        /// Difference between the drag start point and the model position, subtracted while
        /// dragging.
        /// </summary>
        private Vector3 _offset;
        private bool _moveModel = false;
        private bool _gotPermission = false;
        private bool _cameraMode = false;
        private bool _isSaving = false;
        private bool _isLowLavelDevice = false;
        /// <summary>
        /// Zoom saved by SavePicture and restored by PhotoBackOnClick.
        /// </summary>
        private float _tempOrthoSize = 1f;
        private float _oriBackgroundX;
        /// <summary>
        /// Last orientation the panels were laid out for; OnSceneUpdate compares it with the
        /// screen.
        /// </summary>
        private ScreenOrientation _orientation;
        /// <summary>
        /// Webcam devices found by EnableCamera; SwitchOnClick does nothing when the array is
        /// empty.
        /// </summary>
        private WebCamDevice[] _camDevices;
        private GameObject _backgroundDeco;
        private PanelDressingRoom _landscapeUI;
        private PanelDressingRoom _portraitUI;
        private PanelCamera _cameraUI;
        private CharacterDesignTable _charTable;
        private ClothDesignTable _clothesTable;
        private CharCtrl _charCtrller;
        private ReactionController _reactionCtrller;
        #endregion
    }
}
