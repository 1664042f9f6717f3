// Stand-in for Unity's rendering types (Unity is not part of this program): renderers, materials, meshes,
// textures, lights, projectors, text meshes, particle systems and the immediate-mode GUI. Nothing is drawn;
// they keep the state the game sets and answer what it asks. Mesh bounds and normals are computed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool enabledValue = true;
        private Material[] shared = new Material[0];
        private bool instanced;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        internal override bool IsEnabled
        {
            get { return enabledValue; }
        }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return shared.ToArray(); }
            set
            {
                shared = value.ToArray();
                instanced = false;
            }
        }

        /// <summary>
        /// The renderer's own copies of its materials, made on first use as Unity does.
        /// </summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    // The copies keep the source name unchanged, whereas Unity adds " (Instance)"
                    // to the names of materials it instantiates for a renderer.
                    shared = shared.Select(m => m == null ? null : new Material(m)).ToArray();
                    instanced = true;
                }
                return shared.ToArray();
            }
            set
            {
                shared = value.ToArray();
                instanced = true;
            }
        }

        public Material material
        {
            get
            {
                var all = materials;
                return all.Length > 0 ? all[0] : null;
            }
            set { materials = new[] { value }; }
        }

        /// <summary>
        /// The world box of the object's mesh, or a point at the object when it has none.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var mesh = filter != null ? filter.sharedMesh : null;
                if (mesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                var local = mesh.bounds;
                var result = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    result.Encapsulate(transform.TransformPoint(corner));
                }
                return result;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> positions = new List<Vector3>();

        public void SetVertexCount(int count)
        {
            while (positions.Count < count)
            {
                positions.Add(Vector3.zero);
            }
            positions.RemoveRange(count, positions.Count - count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= positions.Count)
            {
                // An index past the end grows the line to fit it, unlike Unity, which reports the
                // index as out of bounds instead of adding positions.
                SetVertexCount(index + 1);
            }
            positions[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
        public bool autodestruct { get; set; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var property in source.properties)
            {
                properties[property.Key] = property.Value;
            }
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>
        /// A property exists once set, or when the shader names it.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            return properties.ContainsKey(propertyName) || (shader != null && shader.properties.Contains(propertyName));
        }

        public void SetColor(string propertyName, Color color)
        {
            properties[propertyName] = color;
        }

        public Color GetColor(string propertyName)
        {
            object value;
            return properties.TryGetValue(propertyName, out value) && value is Color ? (Color)value : Color.white;
        }

        public void SetFloat(string propertyName, float value)
        {
            properties[propertyName] = value;
        }

        public void SetVector(string propertyName, Vector4 vector)
        {
            properties[propertyName] = vector;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            properties[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            object value;
            return properties.TryGetValue(propertyName, out value) ? value as Texture : null;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Every shader in this stub names only _Color and _MainTex, so HasProperty answers the
        /// same for any shader; in Unity the list comes from the shader's own source.
        /// </summary>
        internal readonly List<string> properties = new List<string> { "_Color", "_MainTex" };
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            return Resize(width, height);
        }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are dropped here; Unity instead clamps or repeats
            // them according to the texture's wrap mode.
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        public void Apply()
        {
        }
    }

    public class MovieTexture : Texture
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        /// <summary>
        /// Setting triangles leaves bounds as they were; in Unity, assigning triangles recalculates
        /// the bounds, so here RecalculateBounds must be called for Renderer.bounds to follow a
        /// changed mesh.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Bounds bounds { get; set; }

        public int vertexCount
        {
            get { return vertices.Length; }
        }

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            tangents = new Vector4[0];
        }

        public void RecalculateBounds()
        {
            var result = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
            foreach (var vertex in vertices)
            {
                result.Encapsulate(vertex);
            }
            bounds = result;
        }

        public void RecalculateNormals()
        {
            var result = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                var a = vertices[triangles[i]];
                var normal = Vector3.Cross(vertices[triangles[i + 1]] - a, vertices[triangles[i + 2]] - a);
                for (int k = 0; k < 3; k++)
                {
                    result[triangles[i + k]] += normal;
                }
            }
            normals = result.Select(n => n.normalized).ToArray();
        }
    }

    public class MeshFilter : Component
    {
        private Mesh meshInstance;

        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                if (meshInstance == null && sharedMesh != null)
                {
                    meshInstance = (Mesh)Instantiate(sharedMesh);
                    sharedMesh = meshInstance;
                }
                return sharedMesh;
            }
            set
            {
                meshInstance = value;
                sharedMesh = value;
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
        public float orthographicSize { get; set; } = 10f;
        public float aspectRatio { get; set; } = 1f;
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; }
        public float characterSize { get; set; } = 1f;
        public bool richText { get; set; } = true;
    }

    public class TextAsset : Object
    {
        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    /// <summary>
    /// A plain simulation: while playing and emitting, particles are born at emissionRate and live
    /// startLifetime seconds. Those born in a frame fly along the system's forward as far as startSpeed
    /// carries them in that time; where the line meets a collider (not a trigger), each is a collision
    /// event with it, and OnParticleCollision(its object) is sent to the system's own object.
    /// </summary>
    public class ParticleSystem : Component
    {
        private bool playing = true;
        private readonly List<float> ages = new List<float>();
        private readonly List<Collider> collisions = new List<Collider>();
        private float toEmit;

        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public bool loop { get; set; } = true;

        public int particleCount
        {
            get { return ages.Count; }
        }

        public void Stop()
        {
            playing = false;
        }

        public void Stop(bool withChildren)
        {
            // withChildren is ignored, so systems on child objects keep playing; in Unity a true
            // value stops them too.
            Stop();
        }

        public int safeCollisionEventSize
        {
            get { return collisions.Count; }
        }

        public int GetCollisionEvents(GameObject go, CollisionEvent[] collisionEvents)
        {
            int count = 0;
            foreach (var collider in collisions.Where(c => c.gameObject == go).Take(collisionEvents.Length))
            {
                collisionEvents[count++] = new CollisionEvent { collider = collider };
            }
            return count;
        }

        public struct CollisionEvent
        {
            public Collider collider { get; internal set; }
        }

        internal override void EngineUpdate(float deltaTime)
        {
            collisions.Clear();
            for (int i = 0; i < ages.Count; i++)
            {
                ages[i] += deltaTime;
            }
            ages.RemoveAll(age => age >= startLifetime);
            if (!playing || !enableEmission)
            {
                toEmit = 0f;
                return;
            }
            toEmit += emissionRate * deltaTime;
            int born = (int)toEmit;
            toEmit -= born;
            if (born == 0)
            {
                return;
            }
            ages.AddRange(Enumerable.Repeat(0f, born));
            var hit = Physics.SphereCastAll(new Ray(transform.position, transform.forward), 0f, startSpeed * startLifetime, Physics.AllLayers)
                .Where(h => !h.collider.isTrigger).OrderBy(h => h.distance).FirstOrDefault();
            if (hit.collider == null)
            {
                return;
            }
            collisions.AddRange(Enumerable.Repeat(hit.collider, born));
            Engine.Message(gameObject, "OnParticleCollision", hit.collider.gameObject);
        }

        public bool IsAlive()
        {
            // Live particles are not counted: a stopped system with particles still in flight, or
            // a playing one with loop off, reports false here, whereas Unity's IsAlive stays true
            // while any particle lives or emission continues.
            return playing && loop;
        }

        public bool IsAlive(bool withChildren)
        {
            return IsAlive();
        }
    }

    public class GUISkin : Object
    {
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer)
        {
        }
    }

    /// <summary>
    /// Assets the game loads by path come from the Resources folder beside the program: a file of that
    /// name gives an asset of the asked type (a TextAsset holds the file's text; other kinds are blank).
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, System.Type type)
        {
            var folder = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources");
            var file = string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(folder) ? null : System.IO.Directory.GetFiles(folder, path + ".*").FirstOrDefault();
            if (file == null)
            {
                return null;
            }
            var asset = type == typeof(TextAsset) ? new TextAsset(System.IO.File.ReadAllText(file)) : (Object)System.Activator.CreateInstance(type, true);
            asset.name = System.IO.Path.GetFileName(path);
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}
