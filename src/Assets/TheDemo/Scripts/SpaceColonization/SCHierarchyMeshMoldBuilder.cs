/*
 * Grows a space colonization structure over every mesh under a hierarchy root. Attractors are
 * sampled on the surface of each MeshFilter's shared mesh. Roots come from the assigned start
 * transforms or, when there are none, from random surface points. All positions end up in world
 * space: GetRandomPointOnMeshSurface scales local vertices, picks a point inside a random triangle
 * and then applies the mesh's transform.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.TheDemo.Scripts.SpaceColonization
{
    public class SCHierarchyMeshMoldBuilder : SpaceColonizationSystem
    {
        [SerializeField] private float _meshSizeMultiplier = 1;
        [SerializeField] private int _numAttractors = 100;
        [SerializeField] private int _numInitialNodes = 4;
        [Tooltip("Percentage (1 = 100%) of mesh height that is considered as bottom, where we place initial nodes. 0.1 = 10% of height from bottom is considered as bottom. ")]
        [SerializeField] private float _bottomHeightTreshold = 0.1f;
        [Tooltip("Root for hierarchy. Will go through all meshes inside this hierarchy and use them as source for attractors")]
        [SerializeField] private GameObject _hierarchyRoot;
        [Tooltip("Nodes used for starting the growth. If none, then we use random points on mesh surface. ")]
        [SerializeField] private Transform[] _startNodes;

        protected override void GenerateAttractors()
        {
            if (_attractors == null)
                _attractors = new List<SCAttractor>();

            _attractors.Clear();

            // With no hierarchy the attractor list stays empty, so no node is ever influenced and
            // nothing grows.
            if (_hierarchyRoot == null)
                return;

            var meshFilters = _hierarchyRoot.GetComponentsInChildren<MeshFilter>();
            foreach (var item in meshFilters)
            {
                var sharedMesh = item.sharedMesh;

                // The count is per mesh: 3 meshes with 100 each give 300 attractors, whatever
                // their size.
                for (int i = 0; i < _numAttractors; ++i)
                {
                    var position = GetRandomPointOnMeshSurface(sharedMesh, item.gameObject.transform);
                    _attractors.Add(new SCAttractor(position, _attractorInfluenceDistance));
                }
            }

        }

        /// <summary>
        /// The assigned start transforms become roots; with none, roots go to random points on the
        /// surfaces of random meshes in the hierarchy.
        /// </summary>
        protected override void GenerateInitialNodes()
        {
            if (_nodes == null)
                _nodes = new List<SCNode>();

            _nodes.Clear();
            foreach (var item in _startNodes)
            {
                _nodes.Add(new SCNode(item.position, -1, -1));
            }

            // Start transforms take precedence; surface roots are added only when none are
            // assigned and a hierarchy exists.
            if (_startNodes.Length > 0 || _hierarchyRoot == null)
                return;

            var meshFilters = _hierarchyRoot.GetComponentsInChildren<MeshFilter>();
            for (int i = 0; i < _numInitialNodes; ++i)
            {
                // Each root picks a mesh at random, so one mesh can receive several roots or none.
                var item = meshFilters[Random.Range(0, meshFilters.Length)];
                _nodes.Add(new SCNode(GetRandomPointOnMeshSurface(item.sharedMesh, item.gameObject.transform), -1, -1));
            }
        }

        private Vector3 GetRandomPointOnMeshSurface(Mesh mesh, Transform meshTransform)
        {


            var indices = mesh.triangles;
            var vertices = mesh.vertices;

            // This is a triangle index: each triangle owns three consecutive entries in the index
            // array.
            int i = Random.Range(0, indices.Length / 3);

            Vector3[] vertexes = new Vector3[3];
            vertexes[0] = vertices[indices[(i * 3)]];
            vertexes[1] = vertices[indices[(i * 3) + 1]];
            vertexes[2] = vertices[indices[(i * 3) + 2]];
            // Scaling happens in local space, before the transform is applied.
            vertexes[0] *= _meshSizeMultiplier;
            vertexes[1] *= _meshSizeMultiplier;
            vertexes[2] *= _meshSizeMultiplier;

            Vector3 randBaryCoord = new Vector3(Random.value, Random.value, Random.value);
            // Dividing by the sum makes the weights add up to 1, so the point lies inside the
            // triangle: weights (0.5, 1, 0.5) become (0.25, 0.5, 0.25).
            randBaryCoord /= (randBaryCoord.x + randBaryCoord.y + randBaryCoord.z);
            Vector3 randomPointOnSourceSurface = (vertexes[0] * randBaryCoord.x + vertexes[1] * randBaryCoord.y + vertexes[2] * randBaryCoord.z);

            // TransformPoint applies the object's position, rotation and scale, giving a
            // world-space point.
            return meshTransform.TransformPoint(randomPointOnSourceSurface);
        }
    }
}
