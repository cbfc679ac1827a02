/*
 * An HDRP custom post-process volume component that recolors the camera image from a baked
 * gradient lookup strip, drawing one full-screen pass before HDRP's built-in post processing.
 * Setup creates the material from a hidden shader. Render rebakes the gradient into a width-by-1
 * texture only when its hash (from GradientExt) or the resolution changes, then passes that
 * texture, the intensity and the source image to the material and draws into the destination.
 * Cleanup destroys the material and the texture.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

public sealed class RecolorizeFullscreen : CustomPostProcessVolumeComponent, IPostProcessComponent
{
    [Tooltip("Enable the effect")]
    public BoolParameter Enabled = new BoolParameter(false);
    /// <summary>
    /// Defaults to a gradient from transparent black to opaque white.
    /// </summary>
    [Tooltip("Color gradient to sample from based on depth")]
    public GradientParameter Gradient = new GradientParameter(CreateDefaultGradient());
    
    [Tooltip("Intensity of the effect")]
    public ClampedFloatParameter Intensity = new ClampedFloatParameter(1f, 0f, 1f);
    [Tooltip("Gradient texture resolution")]
    public ClampedIntParameter gradientResolution = new ClampedIntParameter(256, 64, 1024);

    Material _material;
    Texture2D _gradientTexture;
    
    // Track gradient changes
    int _lastGradientHash = -1;
    int _lastResolution = -1;

    const string KShaderName = "Hidden/Shader/RecolorizeFullscreen";

    /// <summary>
    /// HDRP skips the pass when the shader was not found, the effect is disabled, or intensity is
    /// 0.
    /// </summary>
    public bool IsActive() => _material != null && Enabled.value && Intensity.value > 0f;

    public override CustomPostProcessInjectionPoint injectionPoint => CustomPostProcessInjectionPoint.BeforePostProcess;

    public override void Render(CommandBuffer cmd, HDCamera camera, RTHandle source, RTHandle destination)
    {
        if (_material == null) 
        {
            Debug.LogError("RecolorizeFullscreen: Material is null");
            return;
        }
        
        // Bakes before binding; if the gradient value is null, whatever texture already exists is
        // kept.
        UpdateGradientTexture();
        
        if (_gradientTexture == null)
        {
            Debug.LogError("DepthColorGradient: Gradient texture is null");
            return;
        }
        
        _material.SetTexture("_GradientTexture", _gradientTexture);
        _material.SetFloat("_Intensity", Intensity.value);
        // The camera color goes in as the input texture, and shader pass 0 writes the result to
        // destination.
        _material.SetTexture("_InputTexture", source);
        
        HDUtils.DrawFullScreen(cmd, _material, destination, shaderPassId: 0);
    }

    public override void Setup()
    {
        if (Shader.Find(KShaderName) != null)
        {
            _material = new Material(Shader.Find(KShaderName));
            Debug.Log("DepthColorGradient: Material created successfully");
        }
        else
        {
            Debug.LogError("Unable to find shader '" + KShaderName + "'. Post Process Volume DepthColorGradient is unable to load.");
        }
        
        // Together with the null texture check, this makes the first Render after Setup bake the
        // gradient.
        _lastGradientHash = -1;
        _lastResolution = -1;
    }
    
    /// <summary>
    /// Midway, at t = 0.5, this evaluates to mid gray (0.5, 0.5, 0.5) with alpha 0.5.
    /// </summary>
    static Gradient CreateDefaultGradient()
    {
        var gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] {
                new GradientColorKey(Color.clear, 0.0f),
                new GradientColorKey(new Color(1f, 1f, 1f, 1f), 1.0f)
            },
            new GradientAlphaKey[] {
                new GradientAlphaKey(0.0f, 0.0f),
                new GradientAlphaKey(1.0f, 1.0f)
            }
        );
        return gradient;
    }

    void UpdateGradientTexture()
    {
        if (Gradient.value == null)
        {
            Debug.LogError("DepthColorGradient: Gradient is null");
            return;
        }
        
        // The extension method hashes every key color, alpha, key time and the blend mode, so any
        // edit to them changes the result.
        int currentHash = Gradient.value.GetGradientHash();
        int currentResolution = gradientResolution.value;
        
        // Recreate texture if gradient changed or resolution changed
        if (_gradientTexture == null || currentHash != _lastGradientHash || currentResolution != _lastResolution)
        {
            if (_gradientTexture != null)
            {
                // The previous bake is destroyed first, so each rebake replaces the texture
                // instead of adding another one.
                DestroyImmediate(_gradientTexture);
            }
            
            // The strip's width is the clamped resolution (64..1024), and the gradient is sampled
            // evenly across it.
            _gradientTexture = GradientTextureGenerator.CreateGradientTexture(gradientResolution.value, Gradient.value);
            _lastGradientHash = currentHash;
            _lastResolution = currentResolution;
            Debug.Log($"DepthColorGradient: Updated gradient texture {currentResolution}x1 (hash: {currentHash})");
        }
    }

    public override void Cleanup()
    {
        // Both objects are destroyed and nulled so a later Setup and Render rebuild them.
        if (_material != null)
        {
            DestroyImmediate(_material);
            _material = null;
        }
        
        if (_gradientTexture != null)
        {
            DestroyImmediate(_gradientTexture);
            _gradientTexture = null;
        }
    }
}
