/*
 * An HDRP custom pass that composites the two textures written by a RaymarchingRenderer onto the
 * camera color buffer with one full-screen draw. Setup makes a reusable property block and, if no
 * material was assigned, builds one from a hidden shader. Execute passes the textures, intensity,
 * the renderer's max distance and the light direction through the block each frame. Cleanup
 * destroys only the material that Setup created.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using System;

[Serializable]
public class RaymarchingCustomPass : CustomPass
{
    [Header("Raymarching Renderer")]
    public RaymarchingRenderer raymarchingRenderer;

    [Header("Rendering Settings")]
    public Material customPassMaterial;
    public Texture2D mainTexture;
    public Light DirectionalLight;
    
    [Range(0.1f, 5f)]
    public float intensityMultiplier = 1f;
    
    private MaterialPropertyBlock materialPropertyBlock;
    private Material createdMaterial;

    protected override void Setup(UnityEngine.Rendering.ScriptableRenderContext renderContext, UnityEngine.Rendering.CommandBuffer cmd)
    {
        // One block is reused every frame, so any value not set again keeps its earlier setting.
        materialPropertyBlock = new MaterialPropertyBlock();
        
        // Create material if not assigned
        if (customPassMaterial == null)
        {
            var shader = Shader.Find("Hidden/Raymarching/CustomPass");
            if (shader != null)
            {
                customPassMaterial = new Material(shader);
                // Remembers that this pass owns the material, so Cleanup never destroys an
                // inspector-assigned one.
                createdMaterial = customPassMaterial;
            }
        }
    }

    protected override void Execute(CustomPassContext ctx)
    {
        // Without a material or a renderer, the pass silently draws nothing.
        if (customPassMaterial == null || raymarchingRenderer == null)
            return;

        // Get the output textures from the raymarching renderer
        var depthNormalTexture = raymarchingRenderer.GetDepthNormalTexture();
        var colorDataTexture = raymarchingRenderer.GetColorDataTexture();
        
        if (depthNormalTexture == null || colorDataTexture == null)
            return;

        // Set material properties
        materialPropertyBlock.SetTexture("_DepthNormalTexture", depthNormalTexture);
        materialPropertyBlock.SetTexture("_ColorDataTexture", colorDataTexture);
        materialPropertyBlock.SetTexture("_MainTexture", mainTexture);
        
        // Pass additional parameters
        materialPropertyBlock.SetFloat("_IntensityMultiplier", intensityMultiplier);
        // The renderer's max distance is passed too, so the composite works on the same range the
        // compute march used.
        materialPropertyBlock.SetFloat("_MaxDistance", raymarchingRenderer.maxDistance);

        // Pass shadow information
        if (DirectionalLight != null)
        {
            // Pass the light's forward direction
            Vector3 lightDirection = DirectionalLight.transform.forward;
            materialPropertyBlock.SetVector("_DirectionalLightDirection", lightDirection);
        }
        
        // Execute the custom pass
        CoreUtils.SetRenderTarget(ctx.cmd, ctx.cameraColorBuffer, ctx.cameraDepthBuffer);
        // Shader pass 0 is drawn as a full-screen triangle through the property block.
        CoreUtils.DrawFullScreen(ctx.cmd, customPassMaterial, materialPropertyBlock, 0);
    }

    protected override void Cleanup()
    {
        if (createdMaterial != null)
        {
            // Only the material created in Setup is destroyed, not one assigned in the inspector;
            // DestroyImmediate also works in edit mode.
            UnityEngine.Object.DestroyImmediate(createdMaterial);
        }
    }
}
