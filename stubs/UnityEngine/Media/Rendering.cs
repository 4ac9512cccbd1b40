// Stand-in for Unity's meshes, materials and renderers (UnityEngine.Mesh, Material, Shader, Renderer, …) (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Meshes, materials and renderers that only hold data; nothing is drawn. Materials keep their
    /// properties in a dictionary keyed by name. As in Unity, MeshFilter.mesh and Renderer.material
    /// copy shared assets on first read. CreatePrimitive puts a filter, a renderer and a collider
    /// on a new object.
    /// </summary>
    public enum PrimitiveType { Sphere = 0, Cube = 3 }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        Shader() { }

        /// <summary>
        /// Unlike Unity, which gives null for an unknown name, any name yields a shader here; it is
        /// made once and reused for later calls with that name.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out var s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal Component owner; // the renderer that instanced it (Renderer.material)

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            props = new Dictionary<string, object>(source.props);
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get => props.TryGetValue("_Color", out var c) ? (Color)c : Color.white; set => props["_Color"] = value; }
        public Texture mainTexture { get => props.TryGetValue("_MainTex", out var t) ? (Texture)t : null; set => props["_MainTex"] = value; }
        public void SetColor(string name, Color value) => props[name] = value;
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public void SetFloatArray(string name, float[] values) => props[name] = values;
        public float GetFloat(string name) => props.TryGetValue(name, out var f) ? (float)f : 0f;
        public Texture GetTexture(string name) => props.TryGetValue(name, out var t) ? (Texture)t : null;
    }

    public sealed class Mesh : Object
    {
        Vector3[] v = new Vector3[0], n = new Vector3[0];
        Vector4[] tan = new Vector4[0];
        Vector2[] uv0 = new Vector2[0], uv1 = new Vector2[0];
        Color[] col = new Color[0];
        int[] tri = new int[0];
        internal MeshFilter owner; // the filter that instanced it (MeshFilter.mesh)

        public Mesh() { }

        /// <summary>
        /// These setters copy the array without checking lengths or indices. Unity instead logs an
        /// error when uv, colors or tangents don't match the vertex count, or when a triangle index
        /// is out of range.
        /// </summary>
        public Vector3[] vertices { get => (Vector3[])v.Clone(); set => v = (Vector3[])value.Clone(); }
        public Vector4[] tangents { get => (Vector4[])tan.Clone(); set => tan = (Vector4[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uv0.Clone(); set => uv0 = (Vector2[])value.Clone(); }
        public Vector2[] uv2 { get => (Vector2[])uv1.Clone(); set => uv1 = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])col.Clone(); set => col = (Color[])value.Clone(); }
        public int[] triangles { get => (int[])tri.Clone(); set => tri = (int[])value.Clone(); }
        public Rendering.IndexFormat indexFormat { get; set; }

        internal Mesh Copy(MeshFilter owner) =>
            new Mesh { v = v, n = n, tan = tan, uv0 = uv0, uv1 = uv1, col = col, tri = tri, name = name + " Instance", owner = owner };

        public void Clear()
        {
            v = n = new Vector3[0];
            tan = new Vector4[0];
            uv0 = uv1 = new Vector2[0];
            col = new Color[0];
            tri = new int[0];
        }

        // Area-weighted face normals summed on each vertex.
        public void RecalculateNormals()
        {
            n = new Vector3[v.Length];
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                var f = Vector3.Cross(v[tri[i + 1]] - v[tri[i]], v[tri[i + 2]] - v[tri[i]]);
                n[tri[i]] += f; n[tri[i + 1]] += f; n[tri[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
        }

        /// <summary>
        /// The body is empty in this stub. Unity uploads the data to the GPU and, when the argument
        /// is true, frees the CPU copy so the arrays can no longer be read; here the mesh stays
        /// readable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }

        internal Bounds LocalBounds()
        {
            if (v.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Vector3 lo = v[0], hi = v[0];
            foreach (var p in v)
            {
                lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
            }
            return new Bounds((lo + hi) / 2, hi - lo);
        }

        // Primitive meshes of unit size: the cube's 8 corners, an octahedron for the sphere (only their bounds matter here).
        internal static Mesh Primitive(PrimitiveType type)
        {
            var m = new Mesh { name = type.ToString() };
            // Unity's cube has 24 vertices and its sphere many more, so code that reads these
            // arrays sees other counts than it would in Unity.
            if (type == PrimitiveType.Cube)
            {
                m.v = new Vector3[8];
                for (int i = 0; i < 8; i++) m.v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
                m.tri = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            }
            else
            {
                m.v = new[] { Vector3.right / 2, Vector3.left / 2, Vector3.up / 2, Vector3.down / 2, Vector3.forward / 2, Vector3.back / 2 };
                m.tri = new[] { 0, 2, 4, 4, 2, 1, 1, 2, 5, 5, 2, 0, 0, 4, 3, 4, 1, 3, 1, 5, 3, 5, 0, 3 };
            }
            m.RecalculateNormals();
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        internal Mesh shared;

        // As Unity: the first read duplicates a mesh this filter does not own (or creates one) and keeps the copy.
        public Mesh mesh
        {
            get
            {
                if (shared == null) shared = new Mesh { owner = this };
                else if (shared.owner != this) shared = shared.Copy(this);
                return shared;
            }
            set => shared = value;
        }
    }

    public class Renderer : Component
    {
        internal Material shared;
        public bool enabled { get; set; } = true;

        // As Unity: the first read instantiates the material for this renderer alone ("<name> (Instance)").
        public Material material
        {
            get
            {
                if (shared == null || shared.owner != this)
                {
                    shared = new Material(shared ?? DefaultMaterial());
                    shared.name += " (Instance)";
                    shared.owner = this;
                }
                return shared;
            }
            set => shared = value;
        }

        internal static Material DefaultMaterial() => new Material(Shader.Find("Standard")) { name = "Default-Material" };
    }

    public class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
        public float widthMultiplier { get; set; } = 1f;
        public void Clear() { } // no trail points are simulated here
    }

    // Particles are not simulated here: the modules only keep their settings.
    public sealed class ParticleSystem : Component
    {
        int maxCount = 1000;
        Vector3 shapeScale = Vector3.one;

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public void Play() { }
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) { }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public int maxParticles { get => ps.maxCount; set => ps.maxCount = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
        }
    }

    public partial class GameObject
    {
        // As Unity: MeshFilter + MeshRenderer (default material) + the primitive's collider, object named after the type.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().shared = Mesh.Primitive(type);
            go.AddComponent<MeshRenderer>().shared = Renderer.DefaultMaterial();
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else go.AddComponent<SphereCollider>();
            return go;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}
