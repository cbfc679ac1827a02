/*
 * Each frame, dispatches a compute kernel named "RayMarch" that writes into two inspector-assigned
 * RenderTextures, using the camera's matrices and position plus the march settings. Start picks
 * the camera and caches the kernel index; Update skips the dispatch until the shader, camera and
 * both textures exist. RaymarchingCustomPass reads the two textures through the getters. The
 * textures need random write enabled for the kernel to write them.
 */
using UnityEngine;
using UnityEngine.Rendering;

[CreateAssetMenu(fileName = "RaymarchingRenderer", menuName = "Raymarching/Renderer")]
public class RaymarchingRenderer : MonoBehaviour
{
    [Header("Compute Shader")]
    public ComputeShader raymarchShader;

    [Header("Raymarching Settings")]
    [Range(0.00001f, 0.1f)]
    public float surfaceThresholdMin = 0.0001f;
    [Range(0.00001f, 0.1f)]
    public float surfaceThresholdMax = 0.1f;
    [Range(10, 1024)]
    public int maxSteps = 64;
    [Range(10, 1000)]
    public float maxDistance = 100f;

    [Range(0.01f, 100.0f)]
    public float Scale = 1.0f;
    public Vector4 Seed = new Vector4(1f, 1f, 1f, 1f);
    

    [Header("Output Textures - Assign these in Inspector")]
    public RenderTexture depthNormalTexture;
    public RenderTexture colorDataTexture;

    private Camera targetCamera;
    private int kernelHandle;

    void Start()
    {
        // Get camera
        targetCamera = Camera.main;
        // Falls back to any camera in the scene when none is tagged as main.
        if (targetCamera == null) targetCamera = FindObjectOfType<Camera>();
        
        // Get compute shader kernel
        kernelHandle = raymarchShader.FindKernel("RayMarch");
        
        // Validate textures are assigned
        ValidateTextures();
    }
    
    void ValidateTextures()
    {
        if (depthNormalTexture == null || colorDataTexture == null)
        {
            Debug.LogError("Please assign RenderTextures in the inspector!");
            return;
        }

        if (!depthNormalTexture.enableRandomWrite)
            Debug.LogWarning("DepthNormalTexture should have 'Enable Random Write' checked");
        
        if (!colorDataTexture.enableRandomWrite)
            Debug.LogWarning("ColorDataTexture should have 'Enable Random Write' checked");
    }

    void Update()
    {
        // Update does nothing while any reference is missing, so a failed setup does not throw
        // every frame.
        if (raymarchShader == null || targetCamera == null || 
            depthNormalTexture == null || colorDataTexture == null)
            return;

        // Setup camera matrices
        Matrix4x4 viewMatrix = targetCamera.worldToCameraMatrix;
        Matrix4x4 projMatrix = targetCamera.projectionMatrix;
        // In Unity's column-vector convention, the projection times the view matrix maps world
        // space to clip space.
        Matrix4x4 viewProjMatrix = projMatrix * viewMatrix;
        
        raymarchShader.SetMatrix("_CameraToWorld", targetCamera.cameraToWorldMatrix);
        raymarchShader.SetMatrix("_CameraInverseProjection", projMatrix.inverse);
        raymarchShader.SetMatrix("UNITY_MATRIX_VP", viewProjMatrix);
        raymarchShader.SetVector("_CameraPosition", targetCamera.transform.position);
        raymarchShader.SetFloat("_MaxDistance", maxDistance);
        raymarchShader.SetInt("_MaxSteps", maxSteps);
        raymarchShader.SetFloat("_SurfaceThresholdMin", surfaceThresholdMin);
        raymarchShader.SetFloat("_SurfaceThresholdMax", surfaceThresholdMax);
        
        // Set render textures as output
        raymarchShader.SetTexture(kernelHandle, "_DepthNormalTexture", depthNormalTexture);
        raymarchShader.SetTexture(kernelHandle, "_ColorDataTexture", colorDataTexture);
        
        // Set input buffers
        int[] screenSize = { depthNormalTexture.width, depthNormalTexture.height };
        raymarchShader.SetInts("_ScreenSize", screenSize);
        raymarchShader.SetFloat("_Time", Time.time);
        raymarchShader.SetFloat("_Scale", Scale);
        raymarchShader.SetVector("_Seed", Seed);
        
        // Calculate thread groups
        int threadGroupsX = Mathf.CeilToInt(depthNormalTexture.width / 8.0f);
        int threadGroupsY = Mathf.CeilToInt(depthNormalTexture.height / 8.0f);
        
        // Dispatch compute shader
        raymarchShader.Dispatch(kernelHandle, threadGroupsX, threadGroupsY, 1);
    }
    
    // Getter methods for external access to textures
    public RenderTexture GetDepthNormalTexture() => depthNormalTexture;
    public RenderTexture GetColorDataTexture() => colorDataTexture;
}
