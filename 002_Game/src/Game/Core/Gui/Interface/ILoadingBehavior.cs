/*
 * Loading screen contract: report progress, start the fly-in or fly-out, and answer boolean
 * queries about their completion.
 */
namespace Game.Core.Gui.Interface {
    // 所有包含等待效果的Loading画面接口
    public interface ILoadingBehavior {
        void UpdateProgressBar(float progress);
        void DoFlyIn();
        void DoFlyOut();
        bool WaitFlyedIn();
        bool WaitFlyedOut();
        bool RunDone();
    }
}
