// Stand-in for Unity's renderer (UnityEngine): nothing is drawn. Cameras fill their target with their
// background colour, textures hold real pixels and encode real PNG files (through StbImageWriteSharp);
// renderers, materials, meshes, lines, gizmos, sprites and the Animator only keep what they are given.
using System;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum DepthTextureMode { None }

    public enum TextureFormat { ARGB32 }

    public class Texture : Object
    {
        public int width;
        public int height;
        internal Color[] pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height) { }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    // With RenderTexture.active null this throws NullReferenceException, where
                    // Unity reads from the screen; a source rectangle past either texture's edge
                    // throws IndexOutOfRangeException instead of Unity's logged error.
                    pixels[(destY + y) * width + destX + x] = RenderTexture.active.pixels[((int)source.y + y) * RenderTexture.active.width + (int)source.x + x];
                }
            }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            byte[] rgba = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                int row = height - 1 - i / width;
                int at = (row * width + i % width) * 4;
                Color c = pixels[i];
                rgba[at] = (byte)(Mathf.Clamp01(c.r) * 255);
                rgba[at + 1] = (byte)(Mathf.Clamp01(c.g) * 255);
                rgba[at + 2] = (byte)(Mathf.Clamp01(c.b) * 255);
                rgba[at + 3] = (byte)(Mathf.Clamp01(c.a) * 255);
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(rgba, width, height, ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1f);

        /// <summary>
        /// Any live camera may be returned here, the first that Live yields; Unity returns the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }

        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public void Render()
        {
            if (targetTexture != null) Array.Fill(targetTexture.pixels, backgroundColor);
        }
    }

    public sealed class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material _material;

        public Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// The getter returns the shared mesh itself, so changes reach every filter sharing it;
        /// Unity's mesh getter gives this filter its own copy first.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawWireSphere(Vector3 center, float radius) { }

        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            // Only objects in the hierarchy, inactive ones included, are returned; Unity also
            // returns assets such as materials, meshes and textures.
            return Object.Live(true).Where(type.IsInstanceOfType).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.Live(true).OfType<T>().ToArray(); }
    }
}
