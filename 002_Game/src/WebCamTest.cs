/*
 * Photo test screen: the player drags a model by touch, zooms the model camera with on-screen
 * buttons, switches between front and back cameras, and takes a screenshot. The screenshot is
 * saved as PNG, shown on a display quad and offered for sharing through an Android send intent.
 * Start sizes the display and requests webcam permission. OnGUI draws nothing until permission is
 * granted and nothing while a save is running. SavePicture puts the GUI into sharing mode, and
 * BACK leaves it and restores the camera size saved before the preview.
 */
using UnityEngine;
using System.Collections;

using TitanUtil;

public class WebCamTest : MonoBehaviour
{
  public Transform modelPos;
  public Camera modelCamera;
  public GameObject model;
  public Collider touchCollider;
  public GameObject pictureDisplay;

  WebCamTexture _webCamTexture = null;
  RenderTexture _myRenderTexture = null;

  bool _gotPermission;
  bool _isSaving = false;
  bool _isSharing = false;

  Camera _renderCamera;

  ScreenOrientation _screenOrientation;

  /// <summary>
  /// _oriPos is the world point under the first touch and _offset is its distance from the model;
  /// keeping the offset stops the model from jumping to the finger.
  /// </summary>
  bool _moveModel = false;
  Vector3 _oriPos;
  Vector3 _offset;

  string _filePath;

  /// <summary>
  /// Model camera size from before the preview, restored by BACK.
  /// </summary>
  float _tempSize;

  void Start()
  {
    WebCamDevice[] webCamDevices = WebCamTexture.devices;
    if(webCamDevices.Length != 0)
      Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);


    // The quad is scaled to the screen's aspect. For example, 1920 by 1080 gives a ratio of about
    // 1.78, so the scale is about 3.56 by 2.
    float whRatio = (float)Screen.width / (float)Screen.height;
    pictureDisplay.transform.localScale = new Vector3(whRatio * 2, 2, 1);
    pictureDisplay.gameObject.SetActive(false);
    StartCoroutine(GetPermission());
  }
  void Update()
  {
    // A touch starts a drag only when its ray hits touchCollider within 100 units; the touch is
    // then projected 10 units in front of the model camera.
    if(GameInputHelper.IsTouchDown(0))
    {
      Camera camera = modelCamera ? modelCamera : Camera.main;
      Vector3 pos = GameInputHelper.GetScreenPosition(0);
      Ray ray = camera.ScreenPointToRay(pos);
      RaycastHit hit;
      if(touchCollider.Raycast(ray, out hit, 100.0f))
      {
        pos = GameInputHelper.GetScreenPosition(0);
        pos.z = 10.0f;
        _oriPos = modelCamera.ScreenToWorldPoint(pos);
        _offset = _oriPos - model.transform.position;
        _moveModel = true;
      }
    }
    else if(GameInputHelper.IsTouchUp(0) && _moveModel)
    {
      _moveModel = false;
    }
    else if(GameInputHelper.IsKeepingTouch(0) && _moveModel)
    {
      // Keeps the original finger offset, with z fixed to the model's current z, so the model only
      // slides across the camera plane.
      Vector3 pos = GameInputHelper.GetScreenPosition(0);
      pos.z = 10.0f;
      Vector3 worldPos = modelCamera.ScreenToWorldPoint(pos);
      Vector3 newPos = worldPos - _offset;
      newPos.z = model.transform.position.z;
      model.transform.position = newPos;
    }
  }

  void OnGUI()
  {
    if(!_gotPermission)
      return;

    if(_isSaving)
      return;

    // In sharing mode only SHARE and BACK are drawn, and the return below skips the normal
    // buttons.
    if(_isSharing)
    {
      if(GUILayout.Button("SHARE!!", GUILayout.Width(200), GUILayout.Height(100)))
      {
        AndroidJavaClass cls_Intent = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
        intent.Call<AndroidJavaObject>("setAction", cls_Intent.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass cls_Uri = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uri = cls_Uri.CallStatic<AndroidJavaObject>("parse", "file://" + _filePath);

        intent.Call<AndroidJavaObject>("putExtra", cls_Intent.GetStatic<string>("EXTRA_STREAM"), uri);
        intent.Call<AndroidJavaObject>("setType", "image/jpeg");

        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        currentActivity.Call("startActivity", intent);
      }
      if(GUILayout.Button("BACK", GUILayout.Width(200), GUILayout.Height(100)))
      {
        pictureDisplay.gameObject.SetActive(false);
        modelCamera.orthographicSize = _tempSize;
        _isSharing = false;
      }
      return;
    }

    // Each press changes the orthographic size by 0.1. A press is ignored at or below 0.5 for zoom
    // in and at or above 1.0 for zoom out, so the size can end just past a bound: 0.55 becomes
    // 0.45. The early return also skips the rest of OnGUI for that pass.
    if(GUILayout.Button("zoom in", GUILayout.Width(200), GUILayout.Height(100)))
    {
      if(modelCamera.orthographicSize <= 0.5f)
        return;

      modelCamera.orthographicSize -= 0.1f;
    }
    if(GUILayout.Button("zoom out", GUILayout.Width(200), GUILayout.Height(100)))
    {
      if(modelCamera.orthographicSize >= 1.0f)
        return;
      modelCamera.orthographicSize += 0.1f;
    }

    // Switching is offered only when more than one device exists. It re-initialises the camera in
    // the other direction, restarts it and sets continuous autofocus again.
    WebCamDevice[] webCamDevices = WebCamTexture.devices;
    if(webCamDevices.Length > 1)
    {
      bool switchCamera = GUILayout.Button("Switch camera", GUILayout.Width(200), GUILayout.Height(100));
      if(switchCamera)
      {
        if(Vuforia.CameraDevice.Instance.GetCameraDirection() == Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT)
          Vuforia.CameraDevice.Instance.Init(Vuforia.CameraDevice.CameraDirection.CAMERA_BACK);
        else
          Vuforia.CameraDevice.Instance.Init(Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT);
        Vuforia.CameraDevice.Instance.Start();

        Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
      }
    }

    if(GUILayout.Button("Take a photo", GUILayout.Width(200), GUILayout.Height(100)))
      StartCoroutine(SavePicture());
  }
  /// <summary>
  /// Constructs the MediaScanUtility Java object with the current activity and the file path; any
  /// exception is only logged as a warning.
  /// </summary>
  void Refresh(string filename)
  {
    try { 

    AndroidJavaObject unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
    AndroidJavaObject javaObj = new AndroidJavaObject("MediaScanUtility.MediaScanUtility", unityActivity, filename);
    } catch(System.Exception e)
    {
      Debug.LogWarning(e);
    }
  }
  /// <summary>
  /// Creates a screen-sized render texture once, then a new camera that copies the main camera's
  /// settings, sits on it at zero offset and renders into that texture.
  /// </summary>
  void SetRenderToTextureCapture()
  {
    if(!_myRenderTexture)
      _myRenderTexture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);

    GameObject go = new GameObject("RenderCapCamera");
    _renderCamera = go.AddComponent<Camera>();
    _renderCamera.CopyFrom(Camera.main);
    _renderCamera.ResetWorldToCameraMatrix();
    _renderCamera.ResetProjectionMatrix();
    _renderCamera.ResetAspect();
    _renderCamera.transform.parent = Camera.main.transform;
    _renderCamera.transform.localPosition = Vector3.zero;
    _renderCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);

    _renderCamera.targetTexture = _myRenderTexture;
  }

  /// <summary>
  /// Waits for the user's answer, then sets _gotPermission from whether webcam access was granted.
  /// </summary>
  IEnumerator GetPermission()
  {
    yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
    if(Application.HasUserAuthorization(UserAuthorization.WebCam))
    {
      _gotPermission = true;
    }
    else
    {
      _gotPermission = false;
    }
  }

  IEnumerator SavePicture()
  {
    // OnGUI draws nothing while _isSaving is set. Waiting for the end of the frame lets ReadPixels
    // copy the fully rendered frame.
    _isSaving = true;
    yield return new WaitForEndOfFrame();

    Texture2D myTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
    myTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
    myTexture.Apply();

    // The file goes under /sdcard/DCIM/VR/ when /sdcard/ exists and under /Pictures/VR/ otherwise,
    // with a name built from the local time down to the second.
    string sdPath = @"/sdcard/";
    string filePath;
    if(!System.IO.Directory.Exists(sdPath))
    {
      filePath = @"/Pictures/VR/";
    }
    else
    {
      filePath = @"/sdcard/DCIM/VR/";
    }

    string fileName = string.Format("image_{0}.png", System.DateTime.Now.ToString("yyyy_MM_dd HH-mm-ss"));

    try
    {
      if(!System.IO.Directory.Exists(filePath))
      {
        System.IO.Directory.CreateDirectory(filePath);
      }

      System.IO.File.WriteAllBytes(filePath + fileName, myTexture.EncodeToPNG());
    }
    catch(System.Exception e)
    {
      Log.Error("Save picture error: {0}", e.Message);
    }

    // The scan, the preview and the share path all run even when the folder or the write above
    // failed.
    Refresh(filePath + fileName);

    // Stores the path for SHARE and the current size for BACK, then fixes the size at 1.0 and
    // shows the capture on the display quad.
    _filePath = filePath + fileName;
    _tempSize = modelCamera.orthographicSize;
    modelCamera.orthographicSize = 1.0f;
    pictureDisplay.renderer.material.mainTexture = myTexture;
    pictureDisplay.gameObject.SetActive(true);

    _isSharing = true;
    _isSaving = false;
  }
}
