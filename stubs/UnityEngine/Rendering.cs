// Stand-in for the Unity engine: an orthographic camera, renderers, materials, sprites, text assets and audio that only print what they play.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public int pixelWidth = 1280, pixelHeight = 720;
        float unitsPerPixel => 2f * orthographicSize / pixelHeight;

        /// <summary>
        /// Always maps as an unrotated orthographic view, whatever orthographic says, unlike
        /// Unity's camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * unitsPerPixel, c.y + (p.y - pixelHeight / 2f) * unitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) / unitsPerPixel + pixelWidth / 2f, (w.y - c.y) / unitsPerPixel + pixelHeight / 2f, w.z - c.z);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        internal Material() { name = "Default-Material"; }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        [SerializeField] Material m_Material;
        [NonSerialized] bool ownsMaterial;
        public Material material
        {
            get
            {
                if (!ownsMaterial) { m_Material = m_Material != null ? new Material(m_Material) : new Material(); ownsMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; ownsMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class Sprite : Object
    {
        public Rect rect { get; }
        internal Sprite(string name, float width, float height) { this.name = name; rect = new Rect(0, 0, width, height); }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class AudioClip : Object
    {
        internal AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only prints the clip name, and isPlaying stays true until Stop, whereas Unity clears it
        /// when a non-looping clip ends.
        /// </summary>
        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            Console.WriteLine("[audio] " + clip.name);
        }
        public void Stop() => isPlaying = false;
    }
}
