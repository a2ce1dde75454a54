// Stand-in for Unity's Texture, Texture2D, TextureFormat, Sprite, TextAsset, WebCamTexture and WebCamDevice.
// Pixels are kept as Color32 rows bottom-up as in Unity; PNG decode and encode go through StbImageSharp and
// StbImageWriteSharp. The stand-in renderer's screen is blank white: ReadPixels reads opaque white pixels.
// The one camera shows the PNG named by env WEBCAM_IMAGE.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        TextureFormat format;
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color32[width * height];
        }

        internal static Texture2D LoadFile(string pngFile)
        {
            var t = new Texture2D(2, 2);
            return t.LoadImage(File.ReadAllBytes(pngFile)) ? t : null;
        }

        /// <summary>
        /// Coordinates outside the texture are dropped here; Unity clamps or repeats them according
        /// to the texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void Apply() { } // nothing is drawn, so there is no GPU copy to upload the pixels to

        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < Screen.width && sy < Screen.height)
                        SetPixel(destX + x, destY + y, Color.white);
                }
        }

        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = image.Width;
            height = image.Height;
            format = TextureFormat.RGBA32;
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            int n = format == TextureFormat.RGB24 ? 3 : 4;
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(Bytes(pixels, width, height, n), width, height, (StbImageWriteSharp.ColorComponents)n, stream);
            return stream.ToArray();
        }

        // Pixels (rows bottom-up) as n bytes each (RGB or RGBA), rows top-down.
        internal static byte[] Bytes(Color32[] pixels, int width, int height, int n)
        {
            var data = new byte[width * height * n];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * n;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b;
                    if (n == 4) data[i + 3] = c.a;
                }
            return data;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>
        /// The texture and pivot are ignored and only the rect is kept; a Unity sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };

        internal static Sprite LoadFile(string pngFile) =>
            Texture2D.LoadFile(pngFile) is Texture2D t ? new Sprite { rect = new Rect(0, 0, t.width, t.height) } : null;
    }

    public class TextAsset : Object
    {
        readonly byte[] bytes;
        public string text => System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

        public TextAsset(string text) => bytes = System.Text.Encoding.UTF8.GetBytes(text);
        internal TextAsset(byte[] bytes) => this.bytes = bytes;
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        static string ImageFile => Environment.GetEnvironmentVariable("WEBCAM_IMAGE");
        Texture2D image;

        public static WebCamDevice[] devices =>
            File.Exists(ImageFile) ? new[] { new WebCamDevice { name = "Camera 0" } } : new WebCamDevice[0];

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { }

        public override int width => image?.width ?? 16;
        public override int height => image?.height ?? 16;

        public void Play() => image = File.Exists(ImageFile) ? Texture2D.LoadFile(ImageFile) : null;
        public void Stop() => image = null;
        public Color32[] GetPixels32() => image?.GetPixels32() ?? new Color32[width * height];
    }
}
