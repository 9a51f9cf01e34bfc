// Stand-in for the Advanced FPS Counter plug-in: AFPSCounter, which counts frames per second from the engine's frame times.
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public class AFPSCounter : MonoBehaviour
    {
        private static AFPSCounter _instance;

        /// <summary>Kept across level loads.</summary>
        public bool keepAlive;

        public AFPSCounterOperationMode OperationMode = AFPSCounterOperationMode.Normal;
        public FPSCounterData fpsCounter = new FPSCounterData();
        public CounterData memoryCounter = new CounterData();
        public CounterData deviceInfoCounter = new CounterData();

        /// <summary>The counter in the scene, or a new one on a new object.</summary>
        public static AFPSCounter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<AFPSCounter>();
                }
                if (_instance == null)
                {
                    _instance = new GameObject("Advanced FPS Counter").AddComponent<AFPSCounter>();
                }
                return _instance;
            }
        }

        private void Start()
        {
            if (keepAlive)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        private void Update()
        {
            if (OperationMode != AFPSCounterOperationMode.Disabled)
            {
                fpsCounter.AddFrame(Time.unscaledDeltaTime);
            }
        }
    }
}
