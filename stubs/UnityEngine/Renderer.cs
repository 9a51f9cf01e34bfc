// Stand-in for the Unity engine (UnityEngine): renderers and meshes (Renderer, MeshRenderer, SkinnedMeshRenderer, Mesh, CombineInstance), kept values only.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        private bool _materialsInstanced;

        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { _materials = new[] { value }; }
        }

        /// <summary>The first material, copied for this renderer on first use, as the engine does.</summary>
        public Material material
        {
            get
            {
                Material[] all = materials;
                return all.Length > 0 ? all[0] : null;
            }
            set
            {
                _materials = new[] { value };
                _materialsInstanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!_materialsInstanced)
                {
                    for (int i = 0; i < _materials.Length; i++)
                    {
                        _materials[i] = _materials[i] != null ? new Material(_materials[i]) : null;
                    }
                    _materialsInstanced = true;
                }
                return (Material[])_materials.Clone();
            }
            set
            {
                _materials = value ?? new Material[0];
                _materialsInstanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        public Transform[] bones { get; set; } = new Transform[0];
    }

    public class Mesh : Object
    {
        public Mesh()
        {
            name = string.Empty;
        }

        public int subMeshCount { get; set; } = 1;

        /// <summary>There is no geometry to merge: the mesh takes one sub-mesh per part unless merged.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            subMeshCount = mergeSubMeshes ? 1 : combine.Length;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public int subMeshIndex { get; set; }
    }
}
