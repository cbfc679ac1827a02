/*
 * Covers the Cinemachine camera selector, the ParticlePathTraverser and the parameter handler. The
 * traverser tests mostly use one L-shaped path of two 10-unit segments. They drive motion through
 * Host.Frame and check position, progress and segment index. They also cover looping, clamping,
 * pausing, replacing point data, start and end index filtering, and refusal of short paths. The
 * handler tests read and write fields, properties, vector components and enums by path string, and
 * check which paths and components it refuses.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.VFX;
using Velocity.Code.EditorTools;
using Velocity.Code.Util;
using Xunit;

namespace Tests
{
    public class VelocityTests : PlayTest
    {
        /// <summary>
        /// Two 10-unit segments, 20 units in all.
        /// </summary>
        private static readonly List<Vector3> Path = new List<Vector3> { Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(10f, 10f, 0f) };

        [Fact]
        public void CameraSelectorWritesPrioritiesOncePerIndexChange()
        {
            var cameras = new List<CinemachineCamera> { Host.Create<CinemachineCamera>("A"), Host.Create<CinemachineCamera>("B") };
            var selector = Host.Create<CinemachineCameraSelector>("Selector", ("Cameras", cameras));
            Host.Frame(0.1f);
            // The selected camera gets priority 1 and the others 0, starting with index 0.
            Assert.Equal(new[] { 1, 0 }, cameras.Select(c => c.Priority));

            cameras[1].Priority = 5;
            Host.Frame(0.1f);
            // Priorities are only written when the index changes, so a manual priority survives
            // frames that follow.
            Assert.Equal(5, cameras[1].Priority);

            selector.SetCameraIndex(7);
            Host.Frame(0.1f);
            // The index wraps around the camera count: 7 mod 2 is 1 and -2 mod 2 is 0.
            Assert.Equal(new[] { 0, 1 }, cameras.Select(c => c.Priority));
            selector.SetCameraIndex(-2);
            Host.Frame(0.1f);
            Assert.Equal(new[] { 1, 0 }, cameras.Select(c => c.Priority));
        }

        [Fact]
        public void TraverserMovesAlongThePathAtItsSpeed()
        {
            var traverser = Host.Create<ParticlePathTraverser>("Traverser", ("_speed", 5f));
            traverser.Run(Path);
            Host.Frame(1f);
            // At speed 5, one second covers 5 units along the first segment.
            Near(new Vector3(5f, 0f, 0f), traverser.transform.position);
            Host.Frame(2f);
            Near(new Vector3(10f, 5f, 0f), traverser.transform.position);
            Assert.Equal(0.75f, traverser.CurrentProgress, 4);
            // Three seconds in all give 15 units: 10 along x and 5 up, so progress is 15 / 20 =
            // 0.75, on segment 1.
            Assert.Equal(1, traverser.CurrentSegment);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TraverserLoopsToTheStartOrStopsAtTheEnd(bool loop)
        {
            var traverser = Host.Create<ParticlePathTraverser>("Traverser", ("_speed", 5f), ("_loop", loop));
            int completed = 0;
            traverser.OnPathCompleted += () => completed++;
            traverser.Run(Path);
            Host.Frame(5f);
            Host.Frame(1f);

            // The 5 s frame covers 25 units, past the 20-unit end. When looping, the next 1 s
            // frame ends at 5 units rather than (30 mod 20) = 10, so the overflow is not carried
            // over. The completion event fires only when the traverser stops at the end.
            Near(loop ? new Vector3(5f, 0f, 0f) : new Vector3(10f, 10f, 0f), traverser.transform.position);
            Assert.Equal(loop, traverser.IsTraversing);
            Assert.Equal(loop ? 0 : 1, completed);
        }

        [Fact]
        public void SetProgressPlacesTheTraverserClampedToThePath()
        {
            var traverser = Host.Create<ParticlePathTraverser>("Traverser");
            traverser.Run(Path);
            // A progress of 0.75 is 15 units along the path. Progress above 1 clamps to the last
            // point.
            traverser.SetProgress(0.75f);
            Near(new Vector3(10f, 5f, 0f), traverser.transform.position);
            traverser.SetProgress(1.4f);
            Near(new Vector3(10f, 10f, 0f), traverser.transform.position);
        }

        [Fact]
        public void PausedTraverserGoesOnAlongTheNewPathAfterResume()
        {
            var traverser = Host.Create<ParticlePathTraverser>("Traverser", ("_speed", 5f));
            traverser.Run(Path);
            Host.Frame(3f);
            traverser.Pause();

            traverser.UpdatePointData(new List<Vector3> { Vector3.zero, new Vector3(10f, 4f, 0f), new Vector3(10f, 20f, 0f) });
            traverser.Resume();
            Host.Frame(1f);
            // After 15 units the traverser is at (10, 5, 0). The nearest new point is (10, 4, 0),
            // and one more second at speed 5 moves it 5 units up the new second segment.
            Near(new Vector3(10f, 9f, 0f), traverser.transform.position);
        }

        [Fact]
        public void UpdatePointDataSnapsToTheNearestPointOrKeepsProgressWhenFiltered()
        {
            var traverser = Host.Create<ParticlePathTraverser>("Traverser", ("_speed", 5f));
            traverser.Run(Path);
            var filtered = Host.Create<ParticlePathTraverser>("Filtered", ("_speed", 5f), ("_startIndex", 1));
            filtered.Run(new List<Vector3> { new Vector3(-5f, 0f, 0f), Vector3.zero, new Vector3(20f, 0f, 0f) });
            Host.Frame(1f);

            traverser.UpdatePointData(new List<Vector3> { new Vector3(0f, 5f, 0f), new Vector3(6f, 1f, 0f), new Vector3(6f, 9f, 0f) });
            // At (5, 0, 0), the nearest new point is (6, 1, 0), about 1.41 away, so the traverser
            // snaps there.
            Near(new Vector3(6f, 1f, 0f), traverser.transform.position);
            filtered.UpdatePointData(new List<Vector3> { new Vector3(-5f, 0f, 0f), Vector3.zero, new Vector3(0f, 40f, 0f) });
            // The start index filters the path to a 20-unit segment starting at the origin, where
            // the traverser is at 0.25 progress. Progress is kept on the new 40-unit path, which
            // puts it at (0, 10, 0).
            Near(new Vector3(0f, 10f, 0f), filtered.transform.position);
        }

        [Fact]
        public void StartAndEndIndicesCutThePath()
        {
            var points = new List<Vector3> { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(3f, 0f, 0f) };
            var cut = Host.Create<ParticlePathTraverser>("Cut", ("_startIndex", 1), ("_endIndex", 2));
            cut.Run(points);
            Assert.Equal(2, cut.TotalPoints);
            Assert.Equal(1f, cut.TotalPathLength, 4);
            // Indices 1 to 2 leave two points 1 unit apart, and the traverser starts on the first
            // of them.
            Near(new Vector3(1f, 0f, 0f), cut.transform.position);

            var rest = Host.Create<ParticlePathTraverser>("Rest", ("_startIndex", 1), ("_endIndex", -5));
            rest.Run(points);
            // A negative end index here keeps every point from the start index on.
            Assert.Equal(3, rest.TotalPoints);
        }

        [Fact]
        public void FewerThanTwoPointsAreRefusedAndLeaveThePathAsItWas()
        {
            var traverser = Host.Create<ParticlePathTraverser>("Traverser");
            traverser.Run(new List<Vector3> { Vector3.one });
            Assert.False(traverser.IsTraversing);

            traverser.Run(Path);
            traverser.Run(new List<Vector3> { Vector3.one });
            traverser.UpdatePointData(null);
            // The refused point list and the null update both leave the earlier three-point path
            // running.
            Assert.Equal(3, traverser.TotalPoints);
            Assert.True(traverser.IsTraversing);

            // A start index on the last point leaves one point after filtering.
            var late = Host.Create<ParticlePathTraverser>("Late", ("_startIndex", 2));
            // Start index 2 leaves the last two points, (0, 0, 0) and (4, 0, 0), which makes a
            // 4-unit path.
            late.Run(new List<Vector3> { Vector3.zero, Vector3.one, Vector3.zero, new Vector3(4f, 0f, 0f) });
            late.Run(Path);
            late.UpdatePointData(Path);
            // Both the run and the update with the three-point path are refused, so the 4-unit
            // path stays.
            Assert.Equal(2, late.TotalPoints);
            Assert.Equal(4f, late.TotalPathLength, 4);
        }

        [Fact]
        public void ParameterHandlerReachesFieldsPropertiesAndVectorComponents()
        {
            var generator = Host.Create<AttractorGenerator>("Generator");
            IParameterHandler handler = new DefaultParameterHandler();
            Assert.True(handler.CanHandle(generator));
            // The generator's sigma starts at 10.
            Assert.Equal(10f, handler.GetValue(generator, "sigma"));

            handler.SetValue(generator, "sigma", 12f);
            handler.SetValue(generator, "enabled", 0f);
            handler.SetValue(generator, "seedPosition.y", 4f);
            // A value of 0 turns a bool off, "seedPosition.y" writes one component of the vector,
            // and 2.5 is stored as 2 in the int field.
            handler.SetValue(generator, "steps", 2.5f);
            Assert.Equal(12f, generator.sigma);
            Assert.False(generator.enabled);
            Assert.Equal(new Vector3(1f, 4f, 1f), generator.seedPosition);
            Assert.Equal(2, generator.steps);
            Assert.Equal(4f, handler.GetValue(generator, "seedPosition.y"));
            Assert.Contains("seedPosition.z", handler.GetSupportedProperties(generator));
            // Display names take the form type name, dot, member path.
            Assert.Equal("AttractorGenerator.sigma", handler.GetDisplayName(generator, "sigma"));

            var blender = Host.Create<Blender>("Blender");
            Assert.Contains("mode", handler.GetSupportedProperties(blender));
            handler.SetValue(blender, "mode", 1f);
            // A float of 1 is set as the enum member with value 1, which is GradientMode.Fixed.
            Assert.Equal(GradientMode.Fixed, blender.mode);
            Assert.Equal(1f, handler.GetValue(blender, "mode"));
        }

        private class Blender : MonoBehaviour
        {
            public GradientMode mode = GradientMode.Blend;
        }

        [Fact]
        public void ParameterHandlerRefusesUnsupportedPathsAndVisualEffects()
        {
            var generator = Host.Create<AttractorGenerator>("Generator");
            IParameterHandler handler = new DefaultParameterHandler();
            // Refused: an unknown vector component, a string property, and a member that does not
            // exist.
            Assert.False(handler.IsPropertySupported(generator, "seedPosition.q"));
            Assert.False(handler.IsPropertySupported(generator, "name"));
            Assert.False(handler.IsPropertySupported(generator, "missing"));
            // Reading an unsupported path gives 0.
            Assert.Equal(0f, handler.GetValue(generator, "seedPosition.q"));
            handler.SetValue(generator, "name", 1f);
            // Writing to the refused name property leaves it unchanged.
            Assert.Equal("Generator", generator.name);
            // VisualEffect components are not handled.
            Assert.False(handler.CanHandle(Host.Create<VisualEffect>("Effect")));
        }
    }
}
