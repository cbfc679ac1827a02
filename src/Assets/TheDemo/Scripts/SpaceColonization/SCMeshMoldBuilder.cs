/*
 * Grows a space colonization structure over a single mesh, in the mesh's own space scaled by a
 * multiplier. Attractors are sampled on the mesh surface. Roots go on a horizontal plane near the
 * bottom of the mesh bounds, with X and Z taken from a random surface point. Both samplers pick a
 * random triangle and a random weighted point inside it, and neither applies an object transform.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.TheDemo.Scripts.SpaceColonization
{
    public class SCMeshMoldBuilder : SpaceColonizationSystem
    {
        [SerializeField] private float _meshSizeMultiplier = 1;
        [SerializeField] private Mesh _mesh;
        [SerializeField] private int _numAttractors = 100;
        [SerializeField] private int _numInitialNodes = 4;
        [Tooltip("Percentage (1 = 100%) of mesh height that is considered as bottom, where we place initial nodes. 0.1 = 10% of height from bottom is considered as bottom. ")]
        [SerializeField] private float _bottomHeightTreshold = 0.1f;

        protected override void GenerateAttractors()
        {
            if (_attractors == null)
                _attractors = new List<SCAttractor>();

            _attractors.Clear();
            for (int i = 0; i < _numAttractors; ++i)
            {
                var position = GetRandomPointOnMeshSurface();
                _attractors.Add(new SCAttractor(position, _attractorInfluenceDistance));
            }
        }

        protected override void GenerateInitialNodes()
        {
            if (_nodes == null)
                _nodes = new List<SCNode>();

            _nodes.Clear();
            for (int i = 0; i < _numInitialNodes; ++i)
            {
                // Roots are independent samples, so two may share a triangle or lie close
                // together.
                _nodes.Add(new SCNode(GetRandomPointOnMeshSurfaceBottom(), -1, -1));
            }
        }

        private Vector3 GetRandomPointOnMeshSurfaceBottom()
        {
            // Any triangle can be picked, not only bottom ones, so roots spread over the whole
            // mesh footprint in X and Z.
            var indices = _mesh.triangles;
            var vertices = _mesh.vertices;

            int i = Random.Range(0, indices.Length / 3);

            Vector3[] vertexes = new Vector3[3];
            vertexes[0] = vertices[indices[(i * 3)]];
            vertexes[1] = vertices[indices[(i * 3) + 1]];
            vertexes[2] = vertices[indices[(i * 3) + 2]];
            vertexes[0] *= _meshSizeMultiplier;
            vertexes[1] *= _meshSizeMultiplier;
            vertexes[2] *= _meshSizeMultiplier;

            Vector3 randBaryCoord = new Vector3(Random.value, Random.value, Random.value);
            // Weights summing to 1 keep X and Z inside the chosen triangle's outline.
            randBaryCoord /= (randBaryCoord.x + randBaryCoord.y + randBaryCoord.z);

            //get Y value of bottom plane!
            float bottomPlaneHeight = (_mesh.bounds.min.y + (_mesh.bounds.size.y * _bottomHeightTreshold)) * _meshSizeMultiplier;

            // The bottom plane is scaled by the size multiplier like X and Z, so it lies on the
            // scaled mesh.
            Vector3 randomPointOnSourceSurface = new Vector3(
                (vertexes[0].x * randBaryCoord.x + vertexes[1].x * randBaryCoord.y + vertexes[2].x * randBaryCoord.z),
                bottomPlaneHeight,
                (vertexes[0].z * randBaryCoord.x + vertexes[1].z * randBaryCoord.y + vertexes[2].z * randBaryCoord.z));

            // With bounds min Y -1, height 4, threshold 0.1 and multiplier 2, every root sits at Y
            // = (-1 + 0.4) * 2 = -1.2.
            return randomPointOnSourceSurface;
        }

        private Vector3 GetRandomPointOnMeshSurface()
        {
            var indices = _mesh.triangles;
            var vertices = _mesh.vertices;

            // The triangle's three corners are the index entries at 3i, 3i+1 and 3i+2.
            int i = Random.Range(0, indices.Length / 3);

            Vector3[] vertexes = new Vector3[3];
            vertexes[0] = vertices[indices[(i * 3)]];
            vertexes[1] = vertices[indices[(i * 3) + 1]];
            vertexes[2] = vertices[indices[(i * 3) + 2]];
            vertexes[0] *= _meshSizeMultiplier;
            vertexes[1] *= _meshSizeMultiplier;
            vertexes[2] *= _meshSizeMultiplier;

            Vector3 randBaryCoord = new Vector3(Random.value, Random.value, Random.value);
            randBaryCoord /= (randBaryCoord.x + randBaryCoord.y + randBaryCoord.z);
            // Normalized weights place this point inside the triangle; for example (1, 1, 2)
            // becomes (0.25, 0.25, 0.5).
            Vector3 randomPointOnSourceSurface = (vertexes[0] * randBaryCoord.x + vertexes[1] * randBaryCoord.y + vertexes[2] * randBaryCoord.z);

            // The point stays in mesh space, because no object transform is applied.
            return randomPointOnSourceSurface;
        }
    }
}
