using System.Collections.Generic;
using System.Linq;
using Assets.TheDemo.Scripts.General;
using Assets.TheDemo.Scripts.SpaceColonization;
using UnityEngine;

namespace Demo
{
    /// <summary>
    /// The least MeshGenerator over space colonization nodes: every node is drawn, all at one
    /// thickness.
    /// </summary>
    public class SCNodeMeshGenerator : MeshGenerator
    {
        private readonly List<SCNode> _nodes;
        private readonly float _thickness;

        public SCNodeMeshGenerator(List<SCNode> nodes, float thickness)
        {
            _nodes = nodes;
            _thickness = thickness;
        }

        public void Generate(Mesh mesh, int numVerticesPerNode)
        {
            GenerateInternal(mesh, numVerticesPerNode, _nodes.Count);
        }

        /// <summary>
        /// Enumerable.Max throws on an empty list, so generating needs at least one node.
        /// </summary>
        protected override int CalculateMaxRenderDepth() => _nodes.Max(n => n.Depth);
        protected override float CalculateThickness(int nodeIndex) => _thickness;
        protected override Vector3 GetPosition(int nodeIndex) => _nodes[nodeIndex].Position;
        /// <summary>
        /// In the tests a root has ParentIndex -1, which has no entry here; this holds only for
        /// nodes with a parent.
        /// </summary>
        protected override Vector3 GetParentPosition(int nodeIndex) => _nodes[_nodes[nodeIndex].ParentIndex].Position;
        protected override int GetParentIndex(int nodeIndex) => _nodes[nodeIndex].ParentIndex;
        protected override bool IsValidNode(int nodeIndex) => _nodes[nodeIndex].Depth <= _maxRenderDepth;
    }
}
