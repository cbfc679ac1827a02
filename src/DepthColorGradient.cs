/*
 * An HDRP custom post-process volume component that recolors the camera image from a gradient
 * lookup strip and distance settings, drawing one full-screen pass before HDRP's built-in post
 * processing. Setup creates the material from a hidden shader. Each Render bakes the gradient into
 * a width-by-1 texture only when the gradient's hash or the resolution has changed, then passes
 * that texture, the near and far distances, intensity, debug mode and the source image to the
 * material and draws into the destination. Cleanup destroys the material and the baked texture.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

[Serializable, VolumeComponentMenu("Post-processing/Velocity/Depth Color Gradient")]
public sealed class DepthColorGradient : CustomPostProcessVolumeComponent, IPostProcessComponent
{
    [Tooltip("Enable the depth color gradient effect")]
    public BoolParameter enabled = new BoolParameter(false);
    [Tooltip("Color gradient to sample from based on depth")]
    public GradientParameter gradient = new GradientParameter(CreateDefaultGradient());
    [Tooltip("Near distance where gradient starts (in world units)")]
    public FloatParameter nearDistance = new FloatParameter(1f);
    [Tooltip("Far distance where gradient ends (in world units)")]
    public FloatParameter farDistance = new FloatParameter(20f);
    [Tooltip("Intensity of the effect")]
    public ClampedFloatParameter intensity = new ClampedFloatParameter(1f, 0f, 1f);
    [Tooltip("Gradient texture resolution")]
    public ClampedIntParameter gradientResolution = new ClampedIntParameter(256, 64, 1024);
    [Tooltip("Debug mode: 0=Off, 1=Show Gradient, 2=Show Depth")]
    public ClampedIntParameter debugMode = new ClampedIntParameter(0, 0, 2);

    Material m_Material;
    Texture2D m_GradientTexture;
    
    // Track gradient changes
    int m_LastGradientHash = -1;
    int m_LastResolution = -1;

    const string kShaderName = "Hidden/Shader/DepthColorGradient";

    /// <summary>
    /// HDRP skips the pass when this is false: if the shader was not found, if the effect is
    /// disabled, or if intensity is 0.
    /// </summary>
    public bool IsActive() => m_Material != null && enabled.value && intensity.value > 0f;

    /// <summary>
    /// Runs on the camera color before HDRP's own post-processing effects.
    /// </summary>
    public override CustomPostProcessInjectionPoint injectionPoint => CustomPostProcessInjectionPoint.BeforePostProcess;

    /// <summary>
    /// Color keys carry only RGB, so this runs from black to red while alpha rises from 0 to 0.8;
    /// at t = 0.5 that is about (0.5, 0, 0) with alpha 0.4.
    /// </summary>
    static Gradient CreateDefaultGradient()
    {
        var gradient = new Gradient();
        // Create a simple red gradient with alpha
        gradient.SetKeys(
            new GradientColorKey[]
            {
                new GradientColorKey(Color.clear, 0.0f),
                new GradientColorKey(new Color(1f, 0f, 0f, 1f), 1.0f)
            },
            new GradientAlphaKey[]
            {
                new GradientAlphaKey(0f, 0.0f),
                new GradientAlphaKey(0.8f, 1.0f)
            }
        );
        return gradient;
    }

    public override void Setup()
    {
        // When the shader is missing, m_Material stays null, IsActive returns false, and Render
        // logs and returns if it is still called.
        if (Shader.Find(kShaderName) != null)
        {
            m_Material = new Material(Shader.Find(kShaderName));
            Debug.Log("DepthColorGradient: Material created successfully");
        }
        else
        {
            Debug.LogError("Unable to find shader '" + kShaderName + "'. Post Process Volume DepthColorGradient is unable to load.");
        }
        
        // Together with the null texture check, this makes the first Render after Setup bake the
        // gradient.
        m_LastGradientHash = -1;
        m_LastResolution = -1;
    }

    public override void Render(CommandBuffer cmd, HDCamera camera, RTHandle source, RTHandle destination)
    {
        if (m_Material == null) 
        {
            Debug.LogError("DepthColorGradient: Material is null");
            return;
        }
        
        // Must run before the texture is bound; if the gradient value is null, the previous
        // texture (or none) is kept.
        UpdateGradientTexture();
        
        if (m_GradientTexture == null)
        {
            Debug.LogError("DepthColorGradient: Gradient texture is null");
            return;
        }
        
        m_Material.SetTexture("_GradientTexture", m_GradientTexture);
        m_Material.SetFloat("_NearDistance", nearDistance.value);
        m_Material.SetFloat("_FarDistance", farDistance.value);
        m_Material.SetFloat("_Intensity", intensity.value);
        m_Material.SetInt("_DebugMode", debugMode.value);
        // The source is the camera color; the result is written to destination with shader pass 0.
        m_Material.SetTexture("_InputTexture", source);
        
        HDUtils.DrawFullScreen(cmd, m_Material, destination, shaderPassId: 0);
    }

    void UpdateGradientTexture()
    {
        if (gradient.value == null)
        {
            Debug.LogError("DepthColorGradient: Gradient is null");
            return;
        }
        
        // The hash changes when any color key, alpha key, key time or blend mode changes; the
        // resolution is clamped to 64..1024 by its parameter.
        int currentHash = GetGradientHash(gradient.value);
        int currentResolution = gradientResolution.value;
        
        // Recreate texture if gradient changed or resolution changed
        if (m_GradientTexture == null || currentHash != m_LastGradientHash || currentResolution != m_LastResolution)
        {
            if (m_GradientTexture != null)
            {
                // The old texture is destroyed before rebaking, so repeated gradient edits do not
                // pile up runtime textures.
                DestroyImmediate(m_GradientTexture);
            }
            
            m_GradientTexture = GradientTextureGenerator.CreateGradientTexture(currentResolution, gradient.value);
            m_LastGradientHash = currentHash;
            m_LastResolution = currentResolution;
            Debug.Log($"DepthColorGradient: Updated gradient texture {currentResolution}x1 (hash: {currentHash})");
        }
    }

    /// <summary>
    /// Rolling hash: start at 17, then for each value multiply by 31 and add its hash. Int overflow
    /// wraps in C#'s default unchecked context, so large gradients still give a value. The formula
    /// matches GradientExt.GetGradientHash.
    /// </summary>
    int GetGradientHash(Gradient grad)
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
        // The mode is included so switching between blended and fixed evaluation also triggers a
        // rebake.
        hash = hash * 31 + grad.mode.GetHashCode();
        return hash;
    }

    public override void Cleanup()
    {
        // Fields are nulled after destruction so a later Setup and Render start from scratch.
        if (m_Material != null)
        {
            DestroyImmediate(m_Material);
            m_Material = null;
        }
        
        if (m_GradientTexture != null)
        {
            DestroyImmediate(m_GradientTexture);
            m_GradientTexture = null;
        }
    }
}
