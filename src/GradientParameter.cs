/*
 * Wraps a Gradient as a volume parameter so volume components can expose it. A null gradient
 * passed in is replaced with a default that fades from transparent black to opaque white. Blending
 * between volumes switches gradients at the halfway point instead of mixing them, and ToTexture
 * bakes the current gradient into a horizontal strip.
 */
using UnityEngine;
using UnityEngine.Rendering;

[System.Serializable]
public sealed class GradientParameter : VolumeParameter<Gradient>
{
    public GradientParameter(Gradient value, bool overrideState = false) : base(value, overrideState)
    {
        if (this.value == null)
        {
            // Create default gradient
            this.value = new Gradient();
            this.value.SetKeys(
                new GradientColorKey[] {
                    new GradientColorKey(Color.clear, 0.0f),
                    new GradientColorKey(Color.white, 1.0f)
                },
                new GradientAlphaKey[] {
                    new GradientAlphaKey(0.0f, 0.0f),
                    new GradientAlphaKey(1.0f, 1.0f)
                }
            );
        }
    }

    /// <summary>
    /// Gradients are not blended: with t below 0.5 the from gradient is used, otherwise the to
    /// gradient.
    /// </summary>
    public override void Interp(Gradient from, Gradient to, float t)
    {
        // Simple interpolation - takes discrete values
        value = t < 0.5f ? from : to;
    }

    public Texture2D ToTexture(int resolution = 256)
    {
        if (value == null) return null;
        
        var tex = new Texture2D(resolution, 1, TextureFormat.RGBA32, false);
        var pixels = new Color[resolution];
        for (int i = 0; i < resolution; i++)
        {
            // t spans 0 to 1 inclusive, so the first and last pixels hold the gradient's end
            // colors; at 256 pixels, pixel 255 gives t = 1.
            float t = (float)i / (resolution - 1);
            pixels[i] = value.Evaluate(t);
        }
        tex.SetPixels(pixels);
        tex.Apply();
        tex.wrapMode = TextureWrapMode.Clamp;
        tex.filterMode = FilterMode.Bilinear;
        return tex;
    }
}
