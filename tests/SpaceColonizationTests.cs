/*
 * Exercises the space-colonization builders, both directly and through
 * SpaceColonizationBehaviour's buttons. Growth toward attractors, open versus closed attraction
 * and attractor removal by kill distance are each checked in turn. The tests also check where the
 * ground-vine, spherical, mesh-mold and hierarchy-mold builders place their first nodes and
 * attractors. Host.Set writes the builders' private fields by name; Initialize then places nodes
 * and attractors, and SimulateStep grows a single step.
 */
using System.Linq;
using Assets.TheDemo.Scripts.SpaceColonization;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SpaceColonizationTests : PlayTest
    {
        [Fact]
        public void BehaviourGrowsTowardItsAttractorsThroughItsButtons()
        {
            // Attractors cluster within the kill distance of their centre, in reach of the root.
            var root = new Vector3(0f, 2f, 0f);
            var builder = Host.Set(new SCTreeBuilder(), ("_numAttractors", 20), ("_treeBoundsRange", 0.4f), ("_treeRootPosition", root));
            var behaviour = Host.Create<SpaceColonizationBehaviour>("Tree", ("_system", builder));
            // A behaviour with no system is created alongside, and the frame must still run with
            // it present.
            Host.Create<SpaceColonizationBehaviour>("Without a system");
            Host.Frame(0.1f);

            Host.PressButton(behaviour, "Initialize");
            Assert.Single(behaviour.Nodes);
            var mean = builder.Attractors.Aggregate(Vector3.zero, (sum, a) => sum + a.Position) / 20f;

            Host.PressButton(behaviour, "Simulate1000");
            // The first grown node lies 0.1 from the root, in the direction of the attractors'
            // mean position.
            Near(root + (mean - root).normalized * 0.1f, behaviour.Nodes[1].Position);
            Assert.True(behaviour.Nodes.Count > 15);
            // A thousand steps are enough to consume every attractor.
            Assert.Empty(builder.Attractors);
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 0)]
        public void BehaviourStepsEachFrameWhenAutoSimulating(bool autoSimulate, int grownInTwoFrames)
        {
            var builder = Host.Set(new SCTreeBuilder(), ("_numAttractors", 1), ("_treeBoundsRange", 0f), ("_treeRootPosition", new Vector3(0f, 2f, 0f)));
            var behaviour = Host.Create<SpaceColonizationBehaviour>("Tree", ("_system", builder), ("_autoSimulate", autoSimulate));
            Host.Frame(0.1f);
            // Nothing exists before Initialize, even with auto-simulation on.
            Assert.Empty(behaviour.Nodes);

            Host.PressButton(behaviour, "Initialize");
            Host.Frame(0.1f);
            Host.Frame(0.1f);
            // Auto-simulation adds one node per frame: 1 + 2 with it on, and just the root with it
            // off.
            Assert.Equal(1 + grownInTwoFrames, behaviour.Nodes.Count);
        }

        [Theory]
        [InlineData(false, 4)]
        [InlineData(true, 3)]
        public void OpenSystemPullsOnlyTheClosestNode(bool open, int nodesAfterStep)
        {
            // The root grows to y 0.9, so the single attractor lies below it. The extra node added
            // at y 2 is farther from the attractor than the root is.
            var system = Host.Set(new SCTreeBuilder(), ("_isOpenSystem", open), ("_numAttractors", 1), ("_treeBoundsRange", 0f), ("_treeRootPosition", new Vector3(0f, 1f, 0f)));
            system.Initialize();
            system.Nodes.Add(new SCNode(new Vector3(0f, 2f, 0f), -1, -1));
            system.SimulateStep();

            // Closed, both nodes grow (2 + 2 = 4). Open, only the root, the closest node, grows (2
            // + 1 = 3).
            Assert.Equal(nodesAfterStep, system.Nodes.Count);
            // Node 2 is the root's new child in both cases.
            Near(new Vector3(0f, 0.9f, 0f), system.Nodes[2].Position);
        }

        [Theory]
        [InlineData(0.5f, 0)]
        [InlineData(0f, 2)]
        public void NodesWithinKillDistanceRemoveTheirAttractors(float killDistance, int attractorsLeft)
        {
            var system = Host.Set(new SCTreeBuilder(), ("_numAttractors", 2), ("_treeBoundsRange", 0f), ("_treeRootPosition", new Vector3(0f, 0.55f, 0f)), ("_attractorKillDistance", killDistance));
            system.Initialize();
            system.SimulateStep();

            // A kill distance of 0.5 removes both attractors after the step, while 0 removes none.
            // The single growth step happens either way.
            Assert.Equal(attractorsLeft, system.Attractors.Count());
            Assert.Equal(1, system.MaxDepth);
            Assert.Equal(1, system.Nodes[0].GetChildDepth());
        }

        [Fact]
        public void GroundVinesStartFromOneRootOrFromRandomPointsOnTheBottomOfTheBounds()
        {
            var one = Host.Set(new SCGroundVinesBuilder(), ("_treeRootPosition", new Vector3(1f, -7.5f, 2f)));
            one.Initialize();
            // With the defaults, Initialize places exactly one root, at the configured root
            // position.
            Assert.Equal(new Vector3(1f, -7.5f, 2f), Assert.Single(one.Nodes).Position);

            // Bounds centred on (1, 1, 1) with size 2 span 0 to 2 on every axis. The roots sit on
            // the bottom face, y = 0.
            var several = Host.Set(new SCGroundVinesBuilder(), ("_numberOfRootNodes", 3), ("_numAttractors", 30), ("_bounds", new Bounds(Vector3.one, Vector3.one * 2f)));
            several.Initialize();
            Assert.Equal(3, several.Nodes.Count);
            Assert.All(several.Nodes, n => Assert.Equal(0f, n.Position.y));
            Assert.All(several.Nodes.Select(n => n.Position).Concat(several.Attractors.Select(a => a.Position)), p =>
                Assert.True(p.x >= 0f && p.x <= 2f && p.y >= 0f && p.y <= 2f && p.z >= 0f && p.z <= 2f, p.ToString()));
        }

        [Fact]
        public void SphericalVinesPutAttractorsOnTheShell()
        {
            var system = Host.Set(new SCGroundVinesBuilderSpherical(), ("_radius", 4f), ("_numAttractors", 30));
            system.Initialize();
            // Every attractor lies exactly the radius, 4, from the origin.
            Assert.All(system.Attractors, a => Assert.Equal(4f, Vector3.Distance(Vector3.zero, a.Position), 4));
        }

        [Fact]
        public void MeshMoldRootsSitOnTheScaledBottomPlane()
        {
            var mesh = new Mesh
            {
                vertices = new[] { new Vector3(-1f, 1f, -1f), new Vector3(1f, 1f, -1f), new Vector3(0f, 11f, 1f), new Vector3(1f, 1f, 1f) },
                triangles = new[] { 0, 1, 2, 0, 2, 3, 1, 3, 2 }
            };
            var system = Host.Set(new SCMeshMoldBuilder(), ("_mesh", mesh), ("_meshSizeMultiplier", 2f), ("_numInitialNodes", 20));
            system.Initialize();

            // The scaled mesh spans y 2 to 22; a tenth of its height up from the bottom is 4.
            Assert.Equal(20, system.Nodes.Count);
            Assert.All(system.Nodes, n =>
            {
                Assert.Equal(4f, n.Position.y, 4);
                // The footprint is also scaled: x and z run from -1 to 1 in the mesh, and from -2
                // to 2 after scaling.
                Assert.InRange(n.Position.x, -2f, 2f);
                Assert.InRange(n.Position.z, -2f, 2f);
            });
        }

        [Fact]
        public void HierarchyMoldStartsOnTheMeshSurfacesWithoutStartNodes()
        {
            // Two copies of one flat triangle sit under a shared root at y 5 and -5, and no start
            // nodes are given.
            var hierarchy = new GameObject("Hierarchy");
            var triangle = new Mesh { vertices = new[] { new Vector3(-1f, 0f, -1f), new Vector3(1f, 0f, -1f), new Vector3(0f, 0f, 1f) }, triangles = new[] { 0, 1, 2 } };
            var filters = new[] { 5f, -5f }.Select(height =>
            {
                var filter = Host.Create<MeshFilter>("Part");
                filter.sharedMesh = triangle;
                filter.transform.position = new Vector3(0f, height, 0f);
                filter.transform.parent = hierarchy.transform;
                return filter;
            }).ToArray();
            var system = Host.Set(new SCHierarchyMeshMoldBuilder(), ("_hierarchyRoot", hierarchy), ("_startNodes", new Transform[0]), ("_numInitialNodes", 3), ("_numAttractors", 20));
            system.Initialize();

            Assert.Equal(3, system.Nodes.Count);
            // Initial nodes land on one surface or the other, so |y| is 5.
            Assert.All(system.Nodes, n => Assert.Equal(5f, System.Math.Abs(n.Position.y), 4));
            // The filters keep the shared mesh they were given.
            Assert.All(filters, f => Assert.Same(triangle, f.sharedMesh));
            for (int i = 0; i < 5; i++)
                system.SimulateStep();
            Assert.True(system.Nodes.Count > 3);

            var start = new GameObject("Start").transform;
            start.position = new Vector3(0f, 5f, 0.5f);
            // With a start transform set, a new Initialize begins from that single point instead
            // of the mesh surfaces.
            Host.Set(system, ("_startNodes", new[] { start }));
            system.Initialize();
            Assert.Equal(start.position, Assert.Single(system.Nodes).Position);
        }
    }
}
