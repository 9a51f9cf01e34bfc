// Stand-in for the Unity engine (UnityEngine): PrimitiveType, the built-in meshes of GameObject.CreatePrimitive.
namespace UnityEngine
{
    public enum PrimitiveType
    {
        Cube
    }
}
