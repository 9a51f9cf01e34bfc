// Stand-in for the Advanced FPS Counter plug-in: the settings that every counter's label has.
using CodeStage.AdvancedFPSCounter.Labels;

namespace CodeStage.AdvancedFPSCounter
{
    public class CounterData
    {
        public LabelAnchor Anchor = LabelAnchor.UpperLeft;
    }
}
