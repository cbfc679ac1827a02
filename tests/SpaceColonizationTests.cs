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
            Host.Frame(0.1f);

            Host.PressButton(behaviour, "Initialize");
            Assert.Single(behaviour.Nodes);
            var mean = builder.Attractors.Aggregate(Vector3.zero, (sum, a) => sum + a.Position) / 20f;

            Host.PressButton(behaviour, "Simulate1000");
            Near(root + (mean - root).normalized * 0.1f, behaviour.Nodes[1].Position);
            Assert.True(behaviour.Nodes.Count > 15);
            Assert.Empty(builder.Attractors);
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
                Assert.InRange(n.Position.x, -2f, 2f);
                Assert.InRange(n.Position.z, -2f, 2f);
            });
        }

        [Fact]
        public void HierarchyMoldStartsOnTheMeshSurfacesWithoutStartNodes()
        {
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
            Assert.All(system.Nodes, n => Assert.Equal(5f, System.Math.Abs(n.Position.y), 4));
            Assert.All(filters, f => Assert.Same(triangle, f.sharedMesh));
            for (int i = 0; i < 5; i++)
                system.SimulateStep();
            Assert.True(system.Nodes.Count > 3);

            var start = new GameObject("Start").transform;
            start.position = new Vector3(0f, 5f, 0.5f);
            Host.Set(system, ("_startNodes", new[] { start }));
            system.Initialize();
            Assert.Equal(start.position, Assert.Single(system.Nodes).Position);
        }
    }
}
