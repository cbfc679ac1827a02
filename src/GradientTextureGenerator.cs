/*
 * Bakes a Gradient into a width-by-1 RGBA32 texture by evaluating it at evenly spaced points from
 * 0 to 1. GradientExt supplies the gradient hash that RecolorizeFullscreen uses to decide when to
 * call the baker again.
 */
using UnityEngine;

public static class GradientTextureGenerator
{
    public static Texture2D CreateGradientTexture(int textureWidth, Gradient gradient)
    {
        var texture = new Texture2D(textureWidth, 1, TextureFormat.RGBA32, false);
        Color[] pixels = new Color[textureWidth];
        
        for (int i = 0; i < textureWidth; i++)
        {
            // With a width of 256, pixel 128 samples t = 128 / 255 ≈ 0.502.
            float t = (float)i / (textureWidth - 1);
            pixels[i] = gradient.Evaluate(t);
        }
        
        texture.SetPixels(pixels);
        // Apply uploads the pixels to the GPU; Clamp holds the end colors for lookups outside
        // 0..1, and Bilinear blends neighboring pixels.
        texture.Apply();
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.filterMode = FilterMode.Bilinear;
        
        return texture;
    }
}

// Helper extension to create hash for Gradient
public static class GradientExt
{
    /// <summary>
    /// Uses the same 17/31 formula as DepthColorGradient's private version, so both give equal
    /// hashes for the same gradient.
    /// </summary>
    public static int GetGradientHash(this Gradient grad)
    {
        if (grad == null) return 0;
        
        int hash = 17;
        foreach (var key in grad.colorKeys)
        {
            hash = hash * 31 + key.color.GetHashCode();
            hash = hash * 31 + key.time.GetHashCode();
        }
        foreach (var key in grad.alphaKeys)
        {
            hash = hash * 31 + key.alpha.GetHashCode();
            hash = hash * 31 + key.time.GetHashCode();
        }
        hash = hash * 31 + grad.mode.GetHashCode();
        return hash;
    }
}
