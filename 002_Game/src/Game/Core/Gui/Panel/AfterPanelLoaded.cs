/*
 * Internal choice of action once a panel finishes loading: nothing, switch to it, or activate it.
 */
using Game.Core.Async;
using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Conf;
using Game.Core.Asset;
using Game.Core.Scene;
using UnityEngine;

namespace Game.Core.Gui.Panel
{
    internal enum AfterPanelLoaded
    {
        dontDo,
        switchPanel,
        activePanel,
    }
}
