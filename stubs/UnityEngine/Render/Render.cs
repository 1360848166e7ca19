// Stand-in for UnityEngine renderers, materials, textures, sprites, lights and particles: holders of what is set, nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
}

namespace UnityEngine
{
    /// <summary>A shader known by name only.</summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();

        /// <summary>The shader of that name; every name exists here, the same instance each time.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Unlike Unity, whose Shader.Find returns null for a name it doesn't know, any
            // non-null name creates a shader here, so a misspelt name is never noticed.
            if (!_byName.TryGetValue(name, out Shader s) || s == null) _byName[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>Holds the floats, colors and keywords set on it.</summary>
    public class Material : Object
    {
        Dictionary<string, float> _floats;
        Dictionary<string, Color> _colors;
        HashSet<string> _keywords;

        Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of the source's shader, values and keywords.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _floats = new Dictionary<string, float>(source.Floats);
            _colors = new Dictionary<string, Color>(source.Colors);
            _keywords = new HashSet<string>(source.Keywords);
        }

        Dictionary<string, float> Floats => _floats ??= new Dictionary<string, float>();
        Dictionary<string, Color> Colors => _colors ??= new Dictionary<string, Color>();
        HashSet<string> Keywords => _keywords ??= new HashSet<string>();

        [field: SerializeField] public Shader shader { get; set; }

        public void SetFloat(string name, float value) => Floats[name] = value;
        public void SetColor(string name, Color value) => Colors[name] = value;
        public void EnableKeyword(string keyword) => Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => Keywords.Remove(keyword);
    }

    public class Texture : Object
    {
        [field: SerializeField] public virtual int width { get; set; }
        [field: SerializeField] public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        static Texture2D _white;

        Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static Texture2D whiteTexture => _white ??= new Texture2D(4, 4) { name = "UnityWhite" };
    }

    public class Sprite : Object
    {
        Sprite() { }

        [field: SerializeField] public Texture2D texture { get; private set; }
        /// <summary>
        /// Sprite.Create discards its pivot argument and keeps no pivot, unlike Unity, whose
        /// Sprite.pivot returns it in pixels.
        /// </summary>
        [field: SerializeField] public Rect rect { get; private set; }

        /// <summary>A sprite showing the rect of the texture; the pivot is normalized.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
    }

    /// <summary>
    /// Holds its materials. Reading material/materials gives the renderer its own copies
    /// ("name (Instance)") of the shared ones, once, as Unity does; setting materials also copies.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        HashSet<Material> _own;

        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool receiveShadows { get; set; } = true;
        [field: SerializeField] public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        Material[] Slots => m_Materials ??= new Material[0];
        HashSet<Material> Own => _own ??= new HashSet<Material>();

        public Material sharedMaterial
        {
            get => Slots.Length > 0 ? Slots[0] : null;
            set
            {
                if (Slots.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])Slots.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material material
        {
            get => Slots.Length > 0 ? OwnCopy(0) : null;
            set
            {
                sharedMaterial = value;
                if (value != null) Own.Add(value);
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < Slots.Length; i++) OwnCopy(i);
                return (Material[])Slots.Clone();
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < Slots.Length; i++) OwnCopy(i);
            }
        }

        Material OwnCopy(int i)
        {
            Material m = m_Materials[i];
            if (m == null || Own.Contains(m)) return m;
            Material copy = new Material(m) { name = m.name + " (Instance)" };
            Own.Add(copy);
            return m_Materials[i] = copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component { }

    /// <summary>Holds its points and widths.</summary>
    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];

        [field: SerializeField] public float startWidth { get; set; } = 1f;
        [field: SerializeField] public float endWidth { get; set; } = 1f;

        Vector3[] Points => m_Positions ??= new Vector3[0];

        /// <summary>Resizing keeps the points that fit; new points are zero.</summary>
        public int positionCount
        {
            get => Points.Length;
            set
            {
                Vector3[] p = Points;
                System.Array.Resize(ref p, Mathf.Max(0, value));
                m_Positions = p;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= Points.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
    }

    public class Light : Behaviour
    {
        [field: SerializeField] public float intensity { get; set; } = 1f;
        /// <summary>Kelvin.</summary>
        [field: SerializeField] public float colorTemperature { get; set; } = 6570f;
    }

    /// <summary>Plays and stops; Play and Stop reach the child systems too, as Unity's defaults do.</summary>
    public class ParticleSystem : Component
    {
        bool _playing;

        public bool isPlaying => _playing;

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p._playing = true;
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p._playing = false;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
            => withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
