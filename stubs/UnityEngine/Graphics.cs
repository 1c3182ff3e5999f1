// Stand-in for Unity (UnityEngine): meshes, mesh filters, renderers, materials, shaders, textures
// and gizmos as plain data; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _theVertices = new Vector3[0];
        private int[] _theTriangles = new int[0];

        public Vector3[] vertices { get => (Vector3[])_theVertices.Clone(); set { _theVertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public int[] triangles { get => (int[])_theTriangles.Clone(); set { _theTriangles = (int[])(value ?? new int[0]).Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public void Clear()
        {
            _theVertices = new Vector3[0];
            _theTriangles = new int[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (_theVertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(_theVertices[0], Vector3.zero);
            foreach (Vector3 v in _theVertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            Vector3[] theNormals = new Vector3[_theVertices.Length];
            for (int i = 0; i + 2 < _theTriangles.Length; i += 3)
            {
                Vector3 a = _theVertices[_theTriangles[i]], b = _theVertices[_theTriangles[i + 1]], c = _theVertices[_theTriangles[i + 2]];
                Vector3 n = Vector3.Cross(b - a, c - a);
                for (int k = 0; k < 3; k++) theNormals[_theTriangles[i + k]] += n;
            }
            normals = theNormals.Select(n => n.normalized).ToArray();
        }

        internal override Object CloneAsset()
        {
            Mesh theCopy = new Mesh { vertices = _theVertices, triangles = _theTriangles, normals = normals, uv = uv, colors = colors, bounds = bounds };
            theCopy.name = name;
            return theCopy;
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private bool _bOwnsMesh;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; _bOwnsMesh = false; } }

        // As in Unity, reading mesh gives this filter its own copy of a shared mesh.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !_bOwnsMesh) { m_Mesh = (Mesh)m_Mesh.CloneAsset(); m_Mesh.name += " Instance"; _bOwnsMesh = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; _bOwnsMesh = true; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        private bool _bOwnsMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { m_Materials = value == null ? new Material[0] : new[] { value }; _bOwnsMaterial = false; }
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); } }

        // As in Unity, reading material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !_bOwnsMaterial) { m_Materials[0] = new Material(sharedMaterial); m_Materials[0].name += " (Instance)"; _bOwnsMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; _bOwnsMaterial = true; }
        }

        public Bounds bounds
        {
            get
            {
                MeshFilter theFilter = GetComponent<MeshFilter>();
                return theFilter == null || theFilter.sharedMesh == null ? new Bounds(transform.position, Vector3.zero) : Physics.WorldBounds(transform, theFilter.sharedMesh.bounds);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, so a lookup never fails; Unity's Shader.Find returns
        /// null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Only the size is read from a PNG; the pixels are not needed here.
        internal static Texture2D FromPng(byte[] theBytes)
        {
            if (theBytes.Length < 24) return new Texture2D(0, 0);
            int Read(int n) => (theBytes[n] << 24) | (theBytes[n + 1] << 16) | (theBytes[n + 2] << 8) | theBytes[n + 3];
            return new Texture2D(Read(16), Read(20));
        }
    }

    // Nothing is drawn; the state is kept so that scripts can set and read it.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawMesh(Mesh mesh) { }
    }
}
