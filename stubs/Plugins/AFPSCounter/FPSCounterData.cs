// Stand-in for the Advanced FPS Counter plug-in: the frames-per-second counter.
namespace CodeStage.AdvancedFPSCounter
{
    public class FPSCounterData : CounterData
    {
        /// <summary>Seconds between two readings.</summary>
        public float UpdateInterval = 0.5f;

        public bool resetAverageOnNewScene;
        public bool resetMinMaxOnNewScene;

        private int _frames;
        private float _elapsed;

        /// <summary>Frames per second over the last whole interval.</summary>
        public float LastValue { get; private set; }

        internal void AddFrame(float deltaTime)
        {
            _frames++;
            _elapsed += deltaTime;
            if (_elapsed >= UpdateInterval)
            {
                LastValue = _frames / _elapsed;
                _frames = 0;
                _elapsed = 0f;
            }
        }
    }
}
