// Stand-in for the Vuforia AR camera device: keeps which camera is chosen and whether it is set up.
namespace Vuforia
{
    public class CameraDevice
    {
        public enum CameraDirection
        {
            CAMERA_DEFAULT,
            CAMERA_BACK,
            CAMERA_FRONT,
        }

        public enum FocusMode
        {
            FOCUS_MODE_CONTINUOUSAUTO,
        }

        private static readonly CameraDevice _instance = new CameraDevice();

        private CameraDirection _direction = CameraDirection.CAMERA_DEFAULT;
        private bool _initialized;

        public static CameraDevice Instance
        {
            get { return _instance; }
        }

        /// <summary>Chooses the camera; false if one is already set up.</summary>
        public bool Init(CameraDirection direction)
        {
            if (_initialized)
            {
                return false;
            }
            _direction = direction;
            _initialized = true;
            return true;
        }

        public bool Deinit()
        {
            bool wasInitialized = _initialized;
            _initialized = false;
            return wasInitialized;
        }

        /// <summary>Starts the camera; false unless it is set up.</summary>
        public bool Start()
        {
            return _initialized;
        }

        public bool Stop()
        {
            return _initialized;
        }

        public bool SetFocusMode(FocusMode mode)
        {
            return _initialized;
        }

        public CameraDirection GetCameraDirection()
        {
            return _direction;
        }
    }
}
