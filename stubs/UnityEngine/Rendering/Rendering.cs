// Stand-in for Unity's API: the renderer-side types. Nothing is drawn headless; each holds its state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        public bool created { get; private set; }

        public void Release() => created = false;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>A blank placeholder sprite (the game's art is not part of this project).</summary>
        public static Sprite Create(string name) => new Sprite { name = name, texture = new Texture2D(1, 1) { name = name } };
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public void SetColor(int nameID, Color value) => colors[nameID] = value;
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public string sortingLayerName { get; set; } = "Default";

        internal override bool IsEnabledFlag => m_Enabled;
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Any name is stored and read back here, while Unity's Animator only knows its
        /// controller's parameters and warns on any other name.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public int particleCount { get; private set; }

        public void Play()
        {
            isPlaying = true;
            // Play sets the count to 1 at once here, while Unity's count follows the emission over
            // frames.
            particleCount = 1;
        }

        public void Stop() => isPlaying = false;

        public void Clear() => particleCount = 0;
    }

    /// <summary>An orthographic camera of 1920x1080 pixels; screen points map to world points around its position.</summary>
    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }

        public int pixelWidth => 1920;

        public int pixelHeight => 1080;

        private float UnitsPerPixel => 2f * m_OrthographicSize / pixelHeight;

        /// <summary>
        /// Camera rotation is ignored here, while Unity maps through the camera's full transform.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x - pixelWidth / 2f) * UnitsPerPixel,
                               c.y + (position.y - pixelHeight / 2f) * UnitsPerPixel,
                               c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + pixelWidth / 2f,
                               (position.y - c.y) / UnitsPerPixel + pixelHeight / 2f,
                               position.z - c.z);
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshPro : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Color outlineColor { get; set; }
        public Material fontSharedMaterial { get; set; } = new Material();
    }

    public static class ShaderUtilities
    {
        /// <summary>
        /// This is fixed at 1 here, while TextMesh Pro gets the ID from Shader.PropertyToID.
        /// </summary>
        public static readonly int ID_GlowColor = 1;
    }
}
