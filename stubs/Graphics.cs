// Stand-in for the Unity engine's GPU side (not the engine, and no renderer): shaders, materials,
// compute shaders, buffers and the visual effect keep what they are given, so that a caller can see it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        internal static readonly HashSet<string> Included = new HashSet<string>();

        /// <summary>
        /// Null unless the host included a shader of that name.
        /// </summary>
        public static Shader Find(string name) => Included.Contains(name) ? new Shader { name = name } : null;
    }

    public class Material : Object
    {
        public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; }

        public void SetTexture(string name, Texture value) => Properties[name] = value;
        public void SetFloat(string name, float value) => Properties[name] = value;
        public void SetInt(string name, int value) => Properties[name] = value;
    }

    public class MaterialPropertyBlock
    {
        public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public void SetTexture(string name, Texture value) => Properties[name] = value;
        public void SetFloat(string name, float value) => Properties[name] = value;
        public void SetVector(string name, Vector4 value) => Properties[name] = value;
    }

    /// <summary>
    /// The program itself is not run; its values are kept by name, whatever the kernel.
    /// </summary>
    public class ComputeShader : Object
    {
        private readonly string[] _kernels;

        public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public ComputeShader(params string[] kernels)
        {
            _kernels = kernels;
        }

        /// <summary>
        /// Kernel index and thread group counts.
        /// </summary>
        public (int kernel, int x, int y, int z)? LastDispatch { get; private set; }

        public int FindKernel(string name)
        {
            int kernel = Array.IndexOf(_kernels, name);
            if (kernel < 0)
                throw new ArgumentException($"Kernel {name} not found");
            return kernel;
        }

        public void SetFloat(string name, float value) => Properties[name] = value;
        public void SetInt(string name, int value) => Properties[name] = value;
        public void SetInts(string name, params int[] values) => Properties[name] = (int[])values.Clone();
        public void SetVector(string name, Vector4 value) => Properties[name] = value;
        public void SetMatrix(string name, Matrix4x4 value) => Properties[name] = value;
        public void SetBuffer(int kernelIndex, string name, GraphicsBuffer buffer) => Properties[name] = buffer;
        public void SetTexture(int kernelIndex, string name, Texture texture) => Properties[name] = texture;

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
            LastDispatch = (kernelIndex, threadGroupsX, threadGroupsY, threadGroupsZ);
        }
    }

    public sealed class GraphicsBuffer : IDisposable
    {
        public enum Target
        {
            Structured
        }

        private bool _disposed;

        public GraphicsBuffer(Target target, int count, int stride)
        {
            this.count = count;
            this.stride = stride;
        }

        public int count { get; }
        public int stride { get; }

        public bool IsValid() => !_disposed;

        public void Dispose()
        {
            _disposed = true;
        }
    }

    /// <summary>
    /// Draws nothing: there is no scene view.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}

namespace UnityEngine.VFX
{
    /// <summary>
    /// Keeps its values and whether it plays; no particle is simulated.
    /// </summary>
    public class VisualEffect : Behaviour
    {
        public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public bool Playing { get; private set; }
        public int PlayCount { get; private set; }

        public void Play()
        {
            Playing = true;
            PlayCount++;
        }

        public void Stop()
        {
            Playing = false;
        }

        public void SetGraphicsBuffer(string name, GraphicsBuffer buffer) => Properties[name] = buffer;
        public void SetInt(string name, int value) => Properties[name] = value;
    }
}
