// Stand-in for the Unity engine: assets, Resources, audio, camera and renderers, written from the
// scripts that call them and shared/ENGINE.md. Nothing is drawn or heard; each sound is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Holds no pixels; a sprite's size comes from its rect.</summary>
    public class Texture2D : Object
    {
        /// <summary>
        /// The width and height are dropped here, where a Unity Texture2D keeps them as its width
        /// and height.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        internal Rect rect { get; private set; }

        /// <summary>
        /// The texture and pivot are ignored and only the rect is kept, as an internal property.
        /// Unity's Sprite exposes its texture, rect and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    public class Material : Object { }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }

        /// <summary>Reads the length from a WAV file: the data chunk's size over the byte rate.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int byteRate = BitConverter.ToInt32(wav, 28), at = 12;
            while (at + 8 <= wav.Length && System.Text.Encoding.ASCII.GetString(wav, at, 4) != "data")
                at += 8 + BitConverter.ToInt32(wav, at + 4);
            return new AudioClip { name = name, length = (float)BitConverter.ToInt32(wav, at + 4) / byteRate };
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>Reads src/Resources beside the build (.txt, .wav, .png) or a prefab the host registered; null if nothing is there.</summary>
        public static Object Load(string path)
        {
            if (Host.prefabs.TryGetValue(path, out var prefab)) return prefab;
            if (loaded.TryGetValue(path, out var asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path), name = Path.GetFileName(path);
            if (File.Exists(file + ".txt")) asset = new TextAsset { name = name, text = File.ReadAllText(file + ".txt") };
            else if (File.Exists(file + ".wav")) asset = AudioClip.FromWav(name, File.ReadAllBytes(file + ".wav"));
            else if (File.Exists(file + ".png"))
            {
                byte[] png = File.ReadAllBytes(file + ".png");
                int BigEndian(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
                asset = Sprite.Create(null, new Rect(0, 0, BigEndian(16), BigEndian(20)), Vector2.zero);
                asset.name = name;
            }
            else return null;
            return loaded[path] = asset;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true;
        public float volume = 1;
        bool playing;
        double until;

        /// <summary>True for the clip's length in unscaled time, or until Stop while a looping clip plays.</summary>
        public bool isPlaying => playing && (loop || Host.realTime < until);

        public void Play()
        {
            if (clip == null) return;
            Console.WriteLine("sound: " + clip.name);
            playing = true;
            until = Host.realTime + clip.length;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot == null) return;
            Console.WriteLine("sound: " + oneShot.name);
            until = Math.Max(isPlaying ? until : 0, Host.realTime + oneShot.length);
            playing = true;
        }

        public void Stop() => playing = false;
    }

    /// <summary>An orthographic camera looking along +z, its view centred on its position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Host.objects.Where(o => o.CompareTag("MainCamera") && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>
        /// Every camera here is orthographic and unrotated, with the aspect ratio of Screen. A
        /// Unity camera is perspective unless it is made orthographic, and its rotation enters
        /// these conversions.
        /// </summary>
        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * HalfWidth, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / HalfWidth + 1) / 2, ((p.y - c.y) / orthographicSize + 1) / 2, p.z - c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    public class LineRenderer : Behaviour
    {
        internal Vector3[] positions = new Vector3[0];
        public float startWidth, endWidth;
        public Color startColor, endColor;
        public Material material;
        public bool loop;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }

    public class Canvas : Behaviour { }
}
