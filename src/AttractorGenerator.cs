using UnityEngine;
using UnityEngine.VFX;

/// <summary>
/// Fills a GPU buffer with positions from the compute shader and feeds it to a Visual Effect,
/// regenerating it on a timer.
/// </summary>
public class AttractorGenerator : MonoBehaviour
{
    [Header("References")]
    public ComputeShader attractorCompute;
    public VisualEffect visualEffect;

    [Header("Attractor Parameters")]
    public float sigma = 10.0f;
    public float rho = 28.0f;
    public float beta = 8.0f / 3.0f;
    public float deltaTime = 0.01f;
    public Vector3 seedPosition = new Vector3(1, 1, 1);

    [Header("Generation Settings")]
    public int steps = 10000;
    [Range(0.1f, 5.0f)]
    public float updateInterval = 1.0f; // Regenerate every X seconds

    private GraphicsBuffer attractorBuffer;
    private bool isDataReady = false;
    private float lastUpdateTime;

    void Start()
    {
        if (attractorCompute == null || visualEffect == null)
        {
            Debug.LogError("Missing references! Please assign ComputeShader and VisualEffect.");
            enabled = false;
            return;
        }

        // Initialize buffers
        attractorBuffer = new GraphicsBuffer(
            GraphicsBuffer.Target.Structured,
            steps,
            sizeof(float) * 3); // Just position (3 floats)

        // Stop the VFX until we have data
        visualEffect.Stop();

        // Initial generation
        GenerateAttractor();
    }

    void Update()
    {
        // Regenerate at intervals
        if (updateInterval > 0 && Time.time - lastUpdateTime >= updateInterval)
        {
            GenerateAttractor();
        }
        else if (updateInterval == 0)
        {
            // Generate every frame if interval is 0
            GenerateAttractor();
        }
    }

    [ContextMenu("Generate Attractor")]
    public void GenerateAttractor()
    {
        if (attractorCompute == null || attractorBuffer == null)
            return;

        // The step count may change while playing; the buffer follows it.
        if (attractorBuffer.count != steps)
        {
            attractorBuffer.Dispose();
            attractorBuffer = new GraphicsBuffer(GraphicsBuffer.Target.Structured, steps, sizeof(float) * 3);
        }

        // Set compute shader parameters
        attractorCompute.SetFloat("_Sigma", sigma);
        attractorCompute.SetFloat("_Rho", rho);
        attractorCompute.SetFloat("_Beta", beta);
        attractorCompute.SetFloat("_DeltaTime", deltaTime);
        attractorCompute.SetVector("_SeedPosition", new Vector4(seedPosition.x, seedPosition.y, seedPosition.z, 0));
        attractorCompute.SetInt("_Steps", steps);
        attractorCompute.SetBuffer(0, "_AttractorBuffer", attractorBuffer);

        // Dispatch compute shader
        attractorCompute.Dispatch(0, 1, 1, 1);

        // Update VFX
        UpdateVisualEffect();

        // The timer restarts only after a successful generation, since the early return skips this
        // line.
        lastUpdateTime = Time.time;
    }

    void UpdateVisualEffect()
    {
        // Pass buffer to VFX
        visualEffect.SetGraphicsBuffer("AttractorBuffer", attractorBuffer);
        visualEffect.SetInt("AttractorSteps", steps);
        
        // The first call starts playback once; after that, every call restarts the effect so
        // particles pick up the new path.
        if(!isDataReady)
        {
            // Start VFX
            visualEffect.Play();
            isDataReady = true;
        }

        // Restart VFX
        visualEffect.Stop();
        visualEffect.Play();
    }

    void OnDestroy()
    {
        attractorBuffer?.Dispose();
    }

    // Regenerate when parameters change in editor
    void OnValidate()
    {
        // Clamps to at least 100 steps and a time step of at least 0.001.
        steps = Mathf.Max(100, steps);
        deltaTime = Mathf.Max(0.001f, deltaTime);

        // Regenerate while playing once data is ready
        if (Application.isPlaying && isDataReady)
        {
            GenerateAttractor();
        }
        
    }
}
