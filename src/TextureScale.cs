/*
 * Resamples a Texture2D to a new size in place with bilinear filtering: the old pixels are read,
 * the new grid is built, and the texture is resized and rewritten.
 */
using UnityEngine;

/// <summary>
/// Resizes textures in place, resampling their pixels.
/// </summary>
public static class TextureScale
{
    /// <summary>
    /// Each new pixel blends the four source pixels around its position.
    /// </summary>
    public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
    {
        int width = texture.width;
        int height = texture.height;
        if (newWidth == width && newHeight == height)
        {
            return; // every pixel would land on itself
        }
        Color[] source = texture.GetPixels();
        Color[] result = new Color[newWidth * newHeight];
        // Maps corner pixels onto corner pixels. Widening 4 to 7 gives a ratio of 3/6 = 0.5, so
        // new x 3 reads old 1.5. A one-pixel target reads column 0.
        float ratioX = newWidth > 1 ? (width - 1f) / (newWidth - 1f) : 0f;
        float ratioY = newHeight > 1 ? (height - 1f) / (newHeight - 1f) : 0f;
        for (int y = 0; y < newHeight; y++)
        {
            float fy = y * ratioY;
            int y0 = (int)fy;
            int y1 = Mathf.Min(y0 + 1, height - 1);
            for (int x = 0; x < newWidth; x++)
            {
                float fx = x * ratioX;
                int x0 = (int)fx;
                // Clamped so the last column blends with itself instead of reading past the edge.
                int x1 = Mathf.Min(x0 + 1, width - 1);
                Color bottom = Color.LerpUnclamped(source[y0 * width + x0], source[y0 * width + x1], fx - x0);
                Color top = Color.LerpUnclamped(source[y1 * width + x0], source[y1 * width + x1], fx - x0);
                result[y * newWidth + x] = Color.LerpUnclamped(bottom, top, fy - y0);
            }
        }
        texture.Resize(newWidth, newHeight);
        texture.SetPixels(result);
        texture.Apply();
    }
}
