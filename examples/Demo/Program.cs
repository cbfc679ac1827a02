// The start: does the engine's part for the scripts under src/, and no more. It builds the objects of
// a scene, sets their serialized fields as the scene would, and plays frames in real time through the
// stand-in's frame loop (stubs/), printing what the scripts do. Escape ends the play early.
// Usage: dotnet run --project examples/Demo -- [frames]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Assets.TheDemo.Scripts.General;
using Assets.TheDemo.Scripts.SpaceColonization;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.VFX;
using Velocity.Code.EditorTools;
using Velocity.Code.Util;

namespace Demo
{
    public static class Program
    {
        /// <summary>
        /// One frame is a thirtieth of a second, and every frame advances the same simulated time
        /// however long the printing takes.
        /// </summary>
        private const float FrameTime = 1f / 30f;

        public static void Main(string[] args)
        {
            // Without an argument 300 frames run, which is ten seconds at 30 frames a second; a
            // non-numeric argument throws from int.Parse.
            int frames = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 300;

            var camera = Host.Create<Camera>("Main Camera");
            camera.transform.position = new Vector3(0f, 2f, -10f);

            var mover = Host.Create<ConstantMover>("Constant mover", ("_speed", new Vector3(1f, 0f, 0.5f)));
            var source = Host.Create<RotateConstantlyAroundAxis>("Lerp source", ("_axis", Vector3.up), ("_speed", 45f));
            source.transform.position = new Vector3(-5f, 0f, 0f);
            var lerper = Host.Create<LerpFromPreviousObjectPosition>("Lerper", ("_speed", 0.5f), ("_sourceObject", source.transform));
            lerper.transform.position = new Vector3(5f, 1f, 0f);
            var orbiter = Host.Create<OrbitMover>("Orbiter", ("_range", new Vector3(3f, 1f, 3f)), ("_speed", new Vector3(1f, 2f, 1f)), ("_orbitOrigin", new Vector3(0f, 5f, 0f)));
            var spinner = Host.Create<RotateConstantly>("Spinner", ("_x", 30f), ("_y", 60f), ("_z", 0f));

            var label = Host.Create<TextMeshProUGUI>("Label");
            // The writer adds at most one character per frame, so at 0.1 s each the 30 characters
            // take at least 90 frames, three seconds.
            Host.Create<TextMeshProWriter>("Writer", ("_textMesh", label), ("_addInterval", 0.1f), ("_fullString", "Space colonization grows here."));
            var canvas = new GameObject("Canvas");
            var canvasRect = canvas.AddComponent<RectTransform>();
            // Only the height is set; the component derives the width from the camera aspect, so a
            // height of 10 at aspect 2 gives 20.
            canvasRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 10f);
            canvas.AddComponent<WorldSpaceUIToFullscreen>();

            // Built with new rather than Host.Create, so it belongs to no game object; its fields
            // are set the same way and it is handed to the vines as _system.
            var builder = Host.Set(new SCGroundVinesBuilder(), ("_numAttractors", 300), ("_treeRootPosition", new Vector3(0f, -7.5f, 0f)),
                ("_attractorInfluenceDistance", 5f), ("_nodeStep", 0.25f), ("_previousBranchAngleBlendWeight", 0.3f));
            var vines = Host.Create<SpaceColonizationBehaviour>("Vines", ("_system", builder), ("_autoSimulate", true));
            Host.PressButton(vines, "Initialize");

            var cameras = new List<CinemachineCamera> { Host.Create<CinemachineCamera>("Close camera"), Host.Create<CinemachineCamera>("Wide camera") };
            var selector = Host.Create<CinemachineCameraSelector>("Camera selector", ("Cameras", cameras));

            var traverser = Host.Create<ParticlePathTraverser>("Path traverser", ("_speed", 2f), ("_loop", true));
            traverser.Run(new List<Vector3> { new Vector3(0f, 0f, 0f), new Vector3(4f, 0f, 0f), new Vector3(4f, 3f, 0f), new Vector3(0f, 3f, 2f) });

            var attractorCompute = new ComputeShader("CSMain");
            var attractorEffect = Host.Create<VisualEffect>("Attractor effect");
            var attractor = Host.Create<AttractorGenerator>("Attractor", ("attractorCompute", attractorCompute), ("visualEffect", attractorEffect), ("updateInterval", 1f));

            var raymarchCompute = new ComputeShader("RayMarch");
            var raymarcher = Host.Create<RaymarchingRenderer>("Raymarcher", ("raymarchShader", raymarchCompute),
                ("depthNormalTexture", new RenderTexture(320, 180, 0) { enableRandomWrite = true }),
                ("colorDataTexture", new RenderTexture(320, 180, 0) { enableRandomWrite = true }));
            Host.Create<OnEscKillApplication>("Quit on Escape");

            var sun = Host.Create<Light>("Sun");
            sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
            // The shaders must be included before the frames run, because a gradient effect
            // without its shader draws nothing.
            Host.IncludeShader("Hidden/Shader/DepthColorGradient");
            Host.IncludeShader("Hidden/Shader/RecolorizeFullscreen");
            Host.IncludeShader("Hidden/Raymarching/CustomPass");
            var depthGradient = new DepthColorGradient();
            depthGradient.enabled.value = true;
            depthGradient.intensity.value = 0.8f;
            Host.Add(depthGradient);
            var recolorize = new RecolorizeFullscreen();
            recolorize.Enabled.value = true;
            Host.Add(recolorize);
            Host.Add(new RaymarchingCustomPass { raymarchingRenderer = raymarcher, DirectionalLight = sun });

            // The point lies 2 from the origin within a radius of 4, so it gets half the 90° turn:
            // (1.41, 0.00, -1.41).
            var distorted = PointDistorterUtil.RotationDistortion(new Vector3(2f, 0f, 0f), Quaternion.identity, Quaternion.AngleAxis(90f, Vector3.up), 4f, Vector3.zero);
            Console.WriteLine($"PointDistorterUtil: (2, 0, 0) half way to the radius turns to {distorted}");

            IParameterHandler handler = new DefaultParameterHandler();
            Console.WriteLine($"Parameter handler: handles {attractor.GetType().Name}: {handler.CanHandle(attractor)}, sigma {handler.GetValue(attractor, "sigma")}");
            handler.SetValue(attractor, "sigma", 12f);
            handler.SetValue(attractor, "seedPosition.y", 2f);
            Console.WriteLine($"Parameter handler: set {handler.GetDisplayName(attractor, "sigma")} = {attractor.sigma}, seedPosition = {attractor.seedPosition}");

            // Console.KeyAvailable throws when input is redirected, so keys are read only from a
            // real console.
            bool interactive = !Console.IsInputRedirected;
            for (int frame = 1; frame <= frames; frame++)
            {
                // The key is not echoed; Escape reaches the scripts as a key press, so the Frame
                // call below returns false.
                if (interactive && Console.KeyAvailable && Console.ReadKey(true).Key == ConsoleKey.Escape)
                    Host.PressKey(KeyCode.Escape);
                // Switches cameras once, at frame 150 of 300; with a single frame, frames / 2 is
                // 0, so the switch never happens.
                if (frame == frames / 2)
                    selector.SetCameraIndex(1);

                // The frame in which play ends is still printed before the loop stops.
                bool playing = Host.Frame(FrameTime);

                Console.WriteLine($"frame {frame}, time {Time.time:F2}");
                Console.WriteLine($"  moved: constant {mover.transform.position}, lerp {lerper.transform.position}, orbit {orbiter.transform.position}");
                Console.WriteLine($"  turned: local axes {spinner.transform.rotation}, world axis {source.transform.rotation}, lerp {lerper.transform.rotation}");
                Console.WriteLine($"  text \"{label.text}\", canvas {canvasRect.rect.width:F2} x {canvasRect.rect.height:F2}");
                Console.WriteLine($"  vines: {vines.Nodes.Count} nodes, {builder.Attractors.Count()} attractors left");
                Console.WriteLine($"  camera priorities: {string.Join(", ", cameras.Select(c => $"{c.name} {c.Priority}"))}");
                Console.WriteLine($"  path: {traverser.CurrentProgress:P0} at {traverser.CurrentPosition}, segment {traverser.CurrentSegment}");
                Console.WriteLine($"  attractor compute: {Describe(attractorCompute.Properties)}, dispatch {attractorCompute.LastDispatch}; effect playing {attractorEffect.Playing}, played {attractorEffect.PlayCount} times");
                Console.WriteLine($"  raymarch compute: {Describe(raymarchCompute.Properties)}, dispatch {raymarchCompute.LastDispatch}");
                // Draws hold only this frame's commands; a draw without its own property block
                // shows its material's values instead.
                foreach (var draw in Host.Commands.Draws)
                    Console.WriteLine($"  draw {draw.Material.shader.name} pass {draw.ShaderPass}: {Describe(draw.Properties?.Properties ?? draw.Material.Properties)}");

                if (!playing)
                {
                    Console.WriteLine("Escape pressed: the play has ended.");
                    break;
                }
                // The cast cuts 33.3 ms to 33, so the real play runs a little faster than
                // simulated time.
                Thread.Sleep((int)(FrameTime * 1000f));
            }

            var tube = new Mesh();
            // This runs on the nodes left after the last frame; an empty node list throws, since
            // the generator takes the Max of their depths.
            new SCNodeMeshGenerator(vines.Nodes, 0.05f).Generate(tube, 8);
            Console.WriteLine($"Tube mesh over {vines.Nodes.Count} nodes: {tube.vertices.Length} vertices, {tube.triangles.Length / 3} triangles");
        }

        private static string Describe(Dictionary<string, object> values) =>
            string.Join(", ", values.Where(v => !(v.Value is Matrix4x4)).Select(v => $"{v.Key} {Describe(v.Value)}"));

        /// <summary>
        /// Floats print with two decimals in any culture, an int array prints as 320x180, and null
        /// prints as none.
        /// </summary>
        private static string Describe(object value) => value switch
        {
            float f => f.ToString("F2", CultureInfo.InvariantCulture),
            Texture t => $"{t.GetType().Name} {t.width}x{t.height}",
            GraphicsBuffer b => $"buffer of {b.count}",
            int[] ints => string.Join("x", ints),
            _ => value?.ToString() ?? "none"
        };
    }
}
