/*
 * Four audio categories with implicit values 0 through 3.
 */
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Model;
using Game.Core.Model.Character;

namespace Game.Core.Audio
{
    public enum AudioType
    {
        Bgm,
        Sfx,
        Voice,
        Main
    }
}
