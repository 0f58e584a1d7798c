// Stand-in for the Unity engine's plain parts (Debug, attributes, renderers, particles, audio, textures, Android, Network): state only, no rendering or sound.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored, and AddComponent never reads this attribute; Unity adds
        /// the required components automatically when the component is added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order = 0) { }
    }
    [AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material sharedMaterial;
        Material own;
        // the first read gives this renderer its own copy of the shared material
        public Material material
        {
            get
            {
                // The copy keeps the shared material's name unchanged; Unity appends " (Instance)"
                // to the name of the material it makes.
                if (own == null || sharedMaterial != own) own = sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                return own;
            }
        }
    }

    public class SpriteRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white;
        public float startWidth = 1, time = 5;
        // no trail points are recorded here, so there are none to drop
        public void Clear() { }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// This always reports success; Unity's Animation.Play returns false when there is no
        /// default clip to play.
        /// </summary>
        public bool Play() { return true; }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] MinMaxCurve m_StartSize = 1;
        public MainModule main { get { return new MainModule(this); } }

        // writes through to its system
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { set { ps.m_StartColor = value; } }
            public MinMaxCurve startSize { get { return ps.m_StartSize; } set { ps.m_StartSize = value; } }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float f) { return new MinMaxCurve(f); }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        // a blank clip of the given length in seconds
        public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
    }

    // plays in unscaled time: a clip that does not loop stops playing after its length
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        bool on, paused;
        float pos, at;
        float played { get { return paused ? pos : pos + Time.unscaledTime - at; } }
        public bool isPlaying { get { return on && !paused && clip != null && (loop || played < clip.length); } }
        public void Play() { on = true; paused = false; pos = 0; at = Time.unscaledTime; }
        public void Stop() { on = paused = false; }
        public void Pause() { if (isPlaying) { pos = played; paused = true; } }
        public void UnPause() { if (on && paused) { paused = false; at = Time.unscaledTime; } }
    }

    // 8-bit RGB whatever the format
    public class Texture2D : Object
    {
        public readonly int width, height;
        readonly byte[] rgb;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height;
            rgb = new byte[width * height * 3];
        }

        // nothing is rendered here, so the frame read is black
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int x0 = Math.Max(destX, 0), x1 = Math.Min(destX + (int)source.width, width);
            for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, height) && x1 > x0; y++)
                Array.Clear(rgb, (y * width + x0) * 3, (x1 - x0) * 3);
        }

        // the pixels live on the CPU side only: nothing to upload
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = height - 1; y >= 0; y--) { z.WriteByte(0); z.Write(rgb, y * width * 3, width * 3); }
            var hdr = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(hdr, width);
            BinaryPrimitives.WriteInt32BigEndian(hdr.AsSpan(4), height);
            hdr[8] = 8; hdr[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", hdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            data.CopyTo(b, 8);
            uint c = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                c ^= b[i];
                for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320 & (0 - (c & 1)));
            }
            BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(data.Length + 8), ~c);
            s.Write(b);
        }
    }

    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className) { throw new Exception("no Java VM"); }
        // never reached: no instance can be made
        public void CallStatic(string methodName, params object[] args) { }
    }

    public struct NetworkPlayer
    {
        /// <summary>
        /// This is always the loopback address here; Unity reports the address of the local
        /// machine.
        /// </summary>
        public string ipAddress { get { return "127.0.0.1"; } }
    }

    public class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }
}
