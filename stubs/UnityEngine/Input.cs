// Stand-in for the Unity engine (UnityEngine): Input (nothing is ever pressed or touched), KeyCode, Touch, TouchPhase, Gyroscope.
namespace UnityEngine
{
    /// <summary>
    /// Every query reports no input: touchCount is 0, positions and rates are zero, and key and
    /// button calls give false, unlike Unity, which reads the devices.
    /// </summary>
    public enum KeyCode
    {
        Escape,
        Space,
        UpArrow,
        DownArrow
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }

        public Vector3 rotationRate
        {
            get { return Vector3.zero; }
        }
    }

    public static class Input
    {
        private static readonly Gyroscope _gyro = new Gyroscope();

        public static int touchCount
        {
            get { return 0; }
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Vector3 acceleration
        {
            get { return Vector3.zero; }
        }

        public static Gyroscope gyro
        {
            get { return _gyro; }
        }

        /// <summary>There are no touches: any index is out of range, as with the engine.</summary>
        public static Touch GetTouch(int index)
        {
            throw new System.ArgumentException("Index out of bounds.");
        }

        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }
}
