// Stand-in for Unity's drawing and sound types, kept as data only (no rendering, no audio), and its script attributes.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>Stand-in only: the encoded image the texture was made from, if any.</summary>
        public byte[] bytes;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Vector2[] vertices { get; private set; }
        public ushort[] triangles { get; private set; }
        public Vector2[] uv { get; private set; }

        /// <summary>A one-unit quad, the shape a blank placeholder image gets.</summary>
        internal static Sprite Blank(string name, Texture2D texture) => new Sprite
        {
            name = name,
            texture = texture,
            vertices = new[] { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) },
            triangles = new ushort[] { 0, 1, 2, 2, 3, 0 },
            uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) },
        };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a shader here; Unity returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color = Color.white;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            colors = new Color[0];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        public int sortingOrder;
        public string sortingLayerName;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true here until Stop or Pause; in Unity it turns false once a clip
            // that does not loop has ended.
            isPlaying = clip != null;
            if (isPlaying)
            {
                Player.Sounds.Add(clip.name);
            }
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            if (oneShot != null)
            {
                // volumeScale is ignored here; Unity scales the one-shot's volume by it.
                Player.Sounds.Add(oneShot.name);
            }
        }

        public void Stop() => isPlaying = false;

        public void Pause() => isPlaying = false;

        public void UnPause() => isPlaying = clip != null;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped here; Unity keeps it in the attribute's header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type requiredType;

        public RequireComponent(Type requiredType)
        {
            this.requiredType = requiredType;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Stand-in: only a using needs this namespace.</summary>
    public static class SceneManager
    {
    }
}
