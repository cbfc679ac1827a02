// Stand-in for Unity's render pipelines (not the engine, and no renderer): volume parameters, the
// command buffer, which keeps the draws made into it, and HDRP's post-process and custom pass hooks,
// which Host.Frame runs.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeParameter<T>
    {
        private T _value;

        public VolumeParameter(T value, bool overrideState = false)
        {
            _value = value;
            this.overrideState = overrideState;
        }

        public virtual T value
        {
            get => _value;
            set => _value = value;
        }

        public bool overrideState { get; set; }

        /// <summary>
        /// Blending between two volumes; here the target value takes over as soon as t is above 0.
        /// </summary>
        public virtual void Interp(T from, T to, float t)
        {
            value = t > 0f ? to : from;
        }
    }

    public class BoolParameter : VolumeParameter<bool>
    {
        public BoolParameter(bool value, bool overrideState = false) : base(value, overrideState)
        {
        }
    }

    /// <summary>
    /// Unlike Unity's FloatParameter, which overrides Interp to blend linearly from from to to by
    /// t, this stub keeps the base Interp, so a float snaps to the target as soon as t is above 0.
    /// </summary>
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState)
        {
        }
    }

    public class ClampedFloatParameter : FloatParameter
    {
        private readonly float _min;
        private readonly float _max;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
            _min = min;
            _max = max;
            this.value = value;
        }

        public override float value
        {
            get => base.value;
            set => base.value = Mathf.Clamp(value, _min, _max);
        }
    }

    public class ClampedIntParameter : VolumeParameter<int>
    {
        private readonly int _min;
        private readonly int _max;

        public ClampedIntParameter(int value, int min, int max, bool overrideState = false) : base(value, overrideState)
        {
            _min = min;
            _max = max;
            this.value = value;
        }

        public override int value
        {
            get => base.value;
            set => base.value = Mathf.Clamp(value, _min, _max);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class VolumeComponentMenu : Attribute
    {
        public VolumeComponentMenu(string menu)
        {
        }
    }

    public class VolumeComponent : ScriptableObject
    {
    }

    /// <summary>
    /// The properties are null for a draw made without a property block.
    /// </summary>
    public sealed record FullScreenDraw(Material Material, MaterialPropertyBlock Properties, RTHandle ColorTarget, RTHandle DepthTarget, int ShaderPass);

    public class CommandBuffer
    {
        public readonly List<FullScreenDraw> Draws = new List<FullScreenDraw>();

        internal RTHandle ColorTarget { get; set; }
        internal RTHandle DepthTarget { get; set; }
    }

    /// <summary>
    /// Hands its texture on wherever a script binds the handle as a texture.
    /// </summary>
    public class RTHandle
    {
        public RTHandle(RenderTexture rt)
        {
            this.rt = rt;
        }

        public RenderTexture rt { get; }

        public static implicit operator Texture(RTHandle handle) => handle?.rt;
    }

    public static class CoreUtils
    {
        public static void SetRenderTarget(CommandBuffer cmd, RTHandle colorBuffer, RTHandle depthBuffer)
        {
            cmd.ColorTarget = colorBuffer;
            cmd.DepthTarget = depthBuffer;
        }

        /// <summary>
        /// Draws into the targets last set on the command buffer.
        /// </summary>
        public static void DrawFullScreen(CommandBuffer cmd, Material material, MaterialPropertyBlock properties, int shaderPassId = 0)
        {
            // Unlike Unity, nothing is drawn: the call only appends a record of the material,
            // properties and the targets last set, so a test can read the draws back from Draws.
            cmd.Draws.Add(new FullScreenDraw(material, properties, cmd.ColorTarget, cmd.DepthTarget, shaderPassId));
        }
    }

    public struct ScriptableRenderContext
    {
    }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public interface IPostProcessComponent
    {
        bool IsActive();
    }

    public enum CustomPostProcessInjectionPoint
    {
        BeforePostProcess
    }

    public class HDCamera
    {
    }

    /// <summary>
    /// Set up once before its first frame, rendered while active, and cleaned up when the play ends.
    /// </summary>
    public abstract class CustomPostProcessVolumeComponent : VolumeComponent
    {
        private bool _setUp;

        public abstract CustomPostProcessInjectionPoint injectionPoint { get; }

        public virtual void Setup()
        {
        }

        public abstract void Render(CommandBuffer cmd, HDCamera camera, RTHandle source, RTHandle destination);

        public virtual void Cleanup()
        {
        }

        internal void Run(CommandBuffer cmd, RTHandle source, RTHandle destination)
        {
            if (!_setUp)
            {
                _setUp = true;
                Setup();
            }
            if (this is IPostProcessComponent component && component.IsActive())
                Render(cmd, new HDCamera(), source, destination);
        }

        internal void Release()
        {
            if (_setUp)
                Cleanup();
            _setUp = false;
        }
    }

    public static class HDUtils
    {
        public static void DrawFullScreen(CommandBuffer commandBuffer, Material material, RTHandle colorBuffer, int shaderPassId = 0)
        {
            // Unity binds colorBuffer as the render target and draws; here the draw is only
            // recorded, with no depth target, and the command buffer's current targets stay as
            // they were.
            commandBuffer.Draws.Add(new FullScreenDraw(material, null, colorBuffer, null, shaderPassId));
        }
    }

    public struct CustomPassContext
    {
        public readonly CommandBuffer cmd;
        public readonly RTHandle cameraColorBuffer;
        public readonly RTHandle cameraDepthBuffer;

        internal CustomPassContext(CommandBuffer cmd, RTHandle cameraColorBuffer, RTHandle cameraDepthBuffer)
        {
            this.cmd = cmd;
            this.cameraColorBuffer = cameraColorBuffer;
            this.cameraDepthBuffer = cameraDepthBuffer;
        }
    }

    /// <summary>
    /// Set up once before its first Execute, and cleaned up when the play ends.
    /// </summary>
    [Serializable]
    public abstract class CustomPass
    {
        private bool _setUp;

        protected virtual void Setup(ScriptableRenderContext renderContext, CommandBuffer cmd)
        {
        }

        protected abstract void Execute(CustomPassContext ctx);

        protected virtual void Cleanup()
        {
        }

        internal void Run(CustomPassContext ctx)
        {
            if (!_setUp)
            {
                _setUp = true;
                Setup(default, ctx.cmd);
            }
            Execute(ctx);
        }

        internal void Release()
        {
            if (_setUp)
                Cleanup();
            _setUp = false;
        }
    }
}
