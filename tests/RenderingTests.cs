/*
 * Drives the rendering components through the host frame loop and then reads back what they bound:
 * compute properties, dispatch sizes, effect properties and recorded draws. The AttractorGenerator
 * tests cover buffer sizing, reallocation and release, and its regeneration timer. The
 * RaymarchingRenderer and custom pass tests cover dispatch group counts, pass inputs and material
 * ownership on cleanup. The gradient post effects are checked for when they draw and when their
 * lookup texture is rebuilt. PlayTest resets the host before each test, so every test starts with
 * an empty scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.VFX;
using Xunit;

namespace Tests
{
    public class RenderingTests : PlayTest
    {
        [Fact]
        public void AttractorGeneratorFeedsTheComputeShaderAndTheEffect()
        {
            var compute = new ComputeShader("CSMain");
            var effect = Host.Create<VisualEffect>("Effect");
            var generator = Host.Create<AttractorGenerator>("Generator", ("attractorCompute", compute), ("visualEffect", effect), ("steps", 500), ("sigma", 9f));
            Host.Frame(0.1f);

            var buffer = (GraphicsBuffer)compute.Properties["_AttractorBuffer"];
            // One entry per step; a stride of 12 bytes holds three 4-byte floats.
            Assert.Equal((500, 12), (buffer.count, buffer.stride));
            Assert.Equal(9f, compute.Properties["_Sigma"]);
            Assert.Equal(500, compute.Properties["_Steps"]);
            // The seed position goes to the shader as a Vector4 with w set to 0.
            Assert.Equal(new Vector4(1f, 1f, 1f, 0f), compute.Properties["_SeedPosition"]);
            // The dispatch tuple is (kernel, x, y, z): kernel 0 is CSMain, the only kernel, and a
            // single group runs in each dimension.
            Assert.Equal((0, 1, 1, 1), compute.LastDispatch.Value);
            Assert.Same(buffer, effect.Properties["AttractorBuffer"]);
            Assert.Equal(500, effect.Properties["AttractorSteps"]);
            Assert.True(effect.Playing);

            // Regenerating with a new step count allocates a new buffer, binds it to both the
            // shader and the effect, and releases the old one.
            generator.steps = 800;
            generator.GenerateAttractor();
            var resized = (GraphicsBuffer)compute.Properties["_AttractorBuffer"];
            Assert.Equal(800, resized.count);
            Assert.Same(resized, effect.Properties["AttractorBuffer"]);
            Assert.False(buffer.IsValid());

            // Destroying the generator releases whatever buffer it holds at that moment.
            Object.Destroy(generator.gameObject);
            Assert.False(resized.IsValid());
        }

        [Theory]
        [InlineData(1f, 3)]
        [InlineData(0f, 7)]
        public void AttractorGeneratorRegeneratesOnItsInterval(float interval, int playsAfterFiveFrames)
        {
            var effect = Host.Create<VisualEffect>("Effect");
            Host.Create<AttractorGenerator>("Generator", ("attractorCompute", new ComputeShader("CSMain")), ("visualEffect", effect), ("updateInterval", interval));
            // Five frames of 0.25 s add up to 1.25 s. An interval of 1 s therefore gives one
            // regeneration (2 + 1 = 3 plays), while an interval of 0 regenerates on every frame (2
            // + 5 = 7).
            for (int i = 0; i < 5; i++)
                Host.Frame(0.25f);

            // Start plays once and restarts once; each regeneration restarts it again.
            Assert.Equal(playsAfterFiveFrames, effect.PlayCount);
        }

        [Fact]
        public void AttractorGeneratorWithoutItsEffectDisablesItself()
        {
            var compute = new ComputeShader("CSMain");
            var generator = Host.Create<AttractorGenerator>("Generator", ("attractorCompute", compute));
            Host.Frame(0.1f);
            // A second, longer frame shows that no dispatch happens later either once the
            // generator has disabled itself.
            Host.Frame(2f);

            Assert.False(generator.enabled);
            Assert.Null(compute.LastDispatch);
        }

        [Fact]
        public void RaymarchingRendererDispatchesOverItsTextures()
        {
            var camera = Host.Create<Camera>("Camera");
            camera.transform.position = new Vector3(1f, 2f, 3f);
            var compute = new ComputeShader("Other", "RayMarch");
            var depthNormal = new RenderTexture(100, 50, 0) { enableRandomWrite = true };
            var colorData = new RenderTexture(100, 50, 0) { enableRandomWrite = true };
            Host.Create<RaymarchingRenderer>("Raymarcher", ("raymarchShader", compute), ("depthNormalTexture", depthNormal), ("colorDataTexture", colorData), ("maxSteps", 32));
            Host.Frame(0.5f);

            // The kernel index is 1 because RayMarch is the second kernel. The group counts fit
            // 8x8 thread groups rounded up: 100 / 8 gives 13 and 50 / 8 gives 7.
            Assert.Equal((1, 13, 7, 1), compute.LastDispatch.Value);
            Assert.Equal(new[] { 100, 50 }, (int[])compute.Properties["_ScreenSize"]);
            Assert.Same(depthNormal, compute.Properties["_DepthNormalTexture"]);
            Assert.Same(colorData, compute.Properties["_ColorDataTexture"]);
            Assert.Equal(32, compute.Properties["_MaxSteps"]);
            Assert.Equal(0.5f, compute.Properties["_Time"]);
            Assert.Equal(new Vector4(1f, 2f, 3f, 0f), compute.Properties["_CameraPosition"]);
            Assert.Equal(camera.cameraToWorldMatrix, compute.Properties["_CameraToWorld"]);
            // The view-projection matrix is projection times world-to-camera, in that order.
            Assert.Equal(camera.projectionMatrix * camera.worldToCameraMatrix, compute.Properties["UNITY_MATRIX_VP"]);
        }

        [Fact]
        public void RaymarchingPassDrawsTheRendererTexturesOnlyWithARenderer()
        {
            Host.IncludeShader("Hidden/Raymarching/CustomPass");
            Host.Add(new RaymarchingCustomPass());
            Host.Frame(0.1f);
            // A pass with no renderer records no draw.
            Assert.Empty(Host.Commands.Draws);

            var renderer = Host.Create<RaymarchingRenderer>("Raymarcher", ("raymarchShader", new ComputeShader("RayMarch")),
                ("depthNormalTexture", new RenderTexture(8, 8, 0)), ("colorDataTexture", new RenderTexture(8, 8, 0)), ("maxDistance", 50f));
            var light = Host.Create<Light>("Sun");
            // Turning 90 degrees about up points the light's forward axis along +x, which is why
            // the direction's x is 1 below.
            light.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
            Host.Add(new RaymarchingCustomPass { raymarchingRenderer = renderer, DirectionalLight = light });
            Host.Frame(0.1f);

            var draw = Assert.Single(Host.Commands.Draws);
            Assert.Equal("Hidden/Raymarching/CustomPass", draw.Material.shader.name);
            Assert.Same(renderer.depthNormalTexture, draw.Properties.Properties["_DepthNormalTexture"]);
            Assert.Same(renderer.colorDataTexture, draw.Properties.Properties["_ColorDataTexture"]);
            Assert.Equal(50f, draw.Properties.Properties["_MaxDistance"]);
            Assert.Equal(1f, ((Vector4)draw.Properties.Properties["_DirectionalLightDirection"]).x, 4);
            // The pass draws into the camera's own colour and depth targets, using shader pass 0.
            Assert.Equal((Host.CameraColor, Host.CameraDepth, 0), (draw.ColorTarget, draw.DepthTarget, draw.ShaderPass));

            // Cleanup destroys the material that Setup made, not one assigned in the inspector.
            var assigned = new Material(null);
            Host.Add(new RaymarchingCustomPass { customPassMaterial = assigned, raymarchingRenderer = renderer });
            Host.Frame(0.1f);
            // Reset runs the passes' cleanup.
            Host.Reset();
            Assert.True(draw.Material._destroyed);
            Assert.False(assigned._destroyed);
        }

        [Fact]
        public void GradientEffectsDrawOnlyWithTheirShaderWhenEnabledWithIntensity()
        {
            AddGradientEffects(withShaders: false, enabled: true);
            Host.Frame(0.1f);
            // Enabled effects whose shaders are not included draw nothing.
            Assert.Empty(Host.Commands.Draws);

            Host.Reset();
            var (depth, recolor) = AddGradientEffects(withShaders: true, enabled: false);
            Host.Frame(0.1f);
            Assert.Empty(Host.Commands.Draws);

            depth.enabled.value = true;
            recolor.Enabled.value = true;
            Host.Frame(0.1f);
            Assert.Equal(2, Host.Commands.Draws.Count);
            // Each effect reads the camera colour texture and writes to the post-process target.
            Assert.All(Host.Commands.Draws, d => Assert.Equal((Host.CameraColor.rt, Host.PostProcessTarget), (d.Material.Properties["_InputTexture"], d.ColorTarget)));

            depth.intensity.value = 0f;
            recolor.Intensity.value = 0f;
            Host.Frame(0.1f);
            // An intensity of 0 suppresses the draw even while the effect is enabled.
            Assert.Empty(Host.Commands.Draws);
        }

        [Fact]
        public void GradientTextureIsRebuiltOnlyWhenTheGradientOrResolutionChanges()
        {
            var (depth, recolor) = AddGradientEffects(withShaders: true, enabled: true);
            // Collects each draw's gradient texture, in draw order.
            Texture2D[] Textures() => Host.Commands.Draws.Select(d => (Texture2D)d.Material.Properties["_GradientTexture"]).ToArray();

            Host.Frame(0.1f);
            var first = Textures();
            Host.Frame(0.1f);
            // An unchanged gradient keeps the same texture instance from frame to frame.
            Assert.Equal(first, Textures());

            foreach (var gradient in new[] { depth.gradient.value, recolor.Gradient.value })
                gradient.SetKeys(new[] { new GradientColorKey(Color.green, 0f), new GradientColorKey(Color.blue, 1f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            Host.Frame(0.1f);
            Assert.All(Textures().Zip(first), t => Assert.NotSame(t.Second, t.First));
            // The new gradient starts with green at time 0, so the first texel is green.
            Assert.All(Textures(), t => Assert.Equal(Color.green, t.GetPixel(0, 0)));

            depth.gradientResolution.value = 64;
            recolor.gradientResolution.value = 64;
            Host.Frame(0.1f);
            Assert.All(Textures(), t => Assert.Equal(64, t.width));
        }

        /// <summary>
        /// Adds both gradient effects with the same enabled state, optionally after including their
        /// shaders so that they can build materials.
        /// </summary>
        private static (DepthColorGradient depth, RecolorizeFullscreen recolor) AddGradientEffects(bool withShaders, bool enabled)
        {
            if (withShaders)
            {
                Host.IncludeShader("Hidden/Shader/DepthColorGradient");
                Host.IncludeShader("Hidden/Shader/RecolorizeFullscreen");
            }
            var depth = new DepthColorGradient();
            var recolor = new RecolorizeFullscreen();
            depth.enabled.value = enabled;
            recolor.Enabled.value = enabled;
            Host.Add(depth);
            Host.Add(recolor);
            return (depth, recolor);
        }

        [Fact]
        public void GradientParameterDefaultsToClearToWhiteAndSwitchesHalfWay()
        {
            // With no gradient given, the parameter defaults to a gradient from clear to white.
            var parameter = new GradientParameter(null);
            Assert.Equal(Color.clear, parameter.value.Evaluate(0f));
            Assert.Equal(Color.white, parameter.value.Evaluate(1f));

            var from = new Gradient();
            var to = new Gradient();
            // Interpolation does not blend. Below t = 0.5 the value is the from gradient, and from
            // 0.5 on it is the to gradient.
            parameter.Interp(from, to, 0.4f);
            Assert.Same(from, parameter.value);
            parameter.Interp(from, to, 0.5f);
            Assert.Same(to, parameter.value);
        }

        [Fact]
        public void GradientTextureRunsFromTheFirstKeyToTheLast()
        {
            var gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.blue, 1f) }, new[] { new GradientAlphaKey(0.5f, 0f), new GradientAlphaKey(1f, 1f) });
            var texture = GradientTextureGenerator.CreateGradientTexture(64, gradient);

            Assert.Equal((64, 1), (texture.width, texture.height));
            // Texel 0 samples the first key, red with alpha 0.5; texel 63 samples the last key,
            // opaque blue.
            Assert.Equal(new Color(1f, 0f, 0f, 0.5f), texture.GetPixel(0, 0));
            Assert.Equal(Color.blue, texture.GetPixel(63, 0));
        }
    }
}
