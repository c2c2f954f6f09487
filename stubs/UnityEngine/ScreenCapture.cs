// Stand-in for the engine's screen buffer: nothing is drawn on it, so it holds the pixels the host put
// there, and Texture2D.ReadPixels copies them into a texture.
namespace UnityEngine
{
    public static partial class Screen
    {
        /// <summary>Host: the screen's pixels, width × height, row by row from the bottom; black where unset.</summary>
        public static Color[] pixels;

        static Screen()
        {
            Engine.Resetting += () => pixels = null;
        }

        internal static Color GetPixel(int x, int y)
        {
            int i = y * width + x;
            bool inside = x >= 0 && y >= 0 && x < width && y < height && pixels != null && i < pixels.Length;
            return inside ? pixels[i] : Color.black;
        }
    }

    public partial class Texture2D
    {
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, RenderTexture.active != null ? RenderTexture.active.GetPixel((int)source.x + x, (int)source.y + y)
                        : Screen.GetPixel((int)source.x + x, (int)source.y + y));
        }
    }
}
