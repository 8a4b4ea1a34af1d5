// Stand-in for the Unity engine, not the engine: cameras, renderers, materials, text and audio as
// plain data, with only the members that the game, its example and its tests call. Nothing is
// drawn and nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
        public static Camera main => FindObjectOfType<Camera>();
    }

    public class Texture : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public Texture mainTexture;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            mainTexture = source.mainTexture;
        }

        public Color color
        {
            get { return colors.TryGetValue("_Color", out Color c) ? c : Color.white; }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }

        public void SetVector(string propertyName, Vector4 value)
        {
            vectors[propertyName] = value;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        Material instance;

        /// <summary>
        /// This renderer's own copy of sharedMaterial, made on first read.
        /// </summary>
        public Material material
        {
            get
            {
                if (instance == null)
                    sharedMaterial = instance = new Material(sharedMaterial);
                return instance;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>
    /// Plays for its clip's length on the stand-in's clock.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        float end = -1;

        public bool isPlaying => Time.time < end;

        public void Play()
        {
            end = Time.time + clip.length;
        }
    }
}
