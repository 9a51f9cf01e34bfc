/*
 * Shared definitions: resource categories numbered 0 to 4, a three-stage task state, interfaces
 * for looking up and attaching to hardpoints by name, and editor versus production runtime modes.
 */
namespace Game.Core.Common
{
    public enum ResType
    {
        Audio = 0,
        Char = 1,
        Fx = 2,
        Item = 3,
        Panel = 4,
    }

    public enum TaskState
    {
        NotExecuted, //未执行
        Executing, //正在执行
        Executed, //已执行完毕
    }

    public interface IHardpointConfigurable
    {
        bool HasHp(string hpName);
        Hardpoint GetHp(string hpName);
    }

    public interface IHardpointAttachable
    {
        void AttachToHp(Hardpoint hp);
        void DetachFromHp(Hardpoint hp);
        void DetachFromAnyHp();
    }

    public enum GameRuntimeMode
    {
        Editor,
        Production
    }
}
