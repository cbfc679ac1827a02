/*
 * Checks the tube mesh built over a three-node chain with eight sides per ring: one ring of
 * vertices per node, and each ring a regular octagon of radius 0.5 centred on its node.
 */
using System;
using System.Collections.Generic;
using Assets.TheDemo.Scripts.SpaceColonization;
using Demo;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MeshGeneratorTests : PlayTest
    {
        [Fact]
        public void TubeRingsGoEvenlyRoundEachNode()
        {
            var nodes = new List<SCNode> { new SCNode(Vector3.zero, -1, -1), new SCNode(new Vector3(0f, 1f, 0f), 0, 0), new SCNode(new Vector3(1f, 1f, 0f), 1, 1) };
            var mesh = new Mesh();
            new SCNodeMeshGenerator(nodes, 0.5f).Generate(mesh, 8);

            var vertices = mesh.vertices;
            Assert.Equal(3 * 8, vertices.Length);
            // Six indices (two triangles) per side for each of two ring-to-ring bands gives 2 * 8
            // * 6 = 96.
            Assert.Equal(2 * 8 * 6, mesh.triangles.Length);
            // The chord between neighbouring vertices of a regular octagon of radius 0.5 is 2 *
            // 0.5 * sin(pi / 8), about 0.383.
            float side = 2f * 0.5f * MathF.Sin(MathF.PI / 8f);
            for (int node = 0; node < 3; node++)
            {
                for (int k = 0; k < 8; k++)
                {
                    Assert.Equal(0.5f, Vector3.Distance(nodes[node].Position, vertices[node * 8 + k]), 4);
                    Assert.Equal(side, Vector3.Distance(vertices[node * 8 + k], vertices[node * 8 + (k + 1) % 8]), 4);
                }
            }
        }
    }
}
