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
    }
}
