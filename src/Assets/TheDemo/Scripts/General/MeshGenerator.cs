/*
 * Builds a tube mesh along a tree of nodes. Subclasses supply positions, parents, validity and
 * thickness through the abstract methods. GenerateInternal makes two passes: first it writes a
 * ring of vertices for every valid node into a shared vertex buffer, then it stitches each valid
 * node's ring to its valid parent's ring with a band of triangles. The buffers, the unit-circle
 * template and the per-node index lists persist across calls, and each call overwrites only their
 * leading part.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    public abstract class MeshGenerator
    {
        /// <summary>
        /// Only the first indicesCreated and _vertexIndex entries of these buffers are handed to
        /// the mesh.
        /// </summary>
        private int[] _indices = new int[5000000];
        private Vector3[] _vertices = new Vector3[2000000];

        /// <summary>
        /// Entry i holds node i's ring vertex indices in ring order; the lists grow on demand and
        /// are overwritten between calls, never shrunk.
        /// </summary>
        private List<List<int>> _indicesPerNode = new List<List<int>>();
        /// <summary>
        /// Unit circle in the XZ plane, rebuilt only when the ring size changes.
        /// </summary>
        private List<Vector3> _shapePoints = new List<Vector3>();

        protected int _maxRenderDepth = 0;
        private int _vertexIndex = 0;

        /// <summary>
        /// Ring size the template was built for; starting at 0 forces the first call to build it.
        /// </summary>
        private int _prevPointCount = 0;



        /// <summary>
        /// Stored in _maxRenderDepth at the start of each generation.
        /// </summary>
        protected abstract int CalculateMaxRenderDepth();

        /// <summary>
        /// Used as the radius of the node's ring.
        /// </summary>
        protected abstract float CalculateThickness(int nodeIndex);

        /// <summary>
        /// Ring center; the vector from here to GetParentPosition sets which way the ring faces.
        /// </summary>
        protected abstract Vector3 GetPosition(int nodeIndex);
        protected abstract Vector3 GetParentPosition(int nodeIndex);

        /// <summary>
        /// A negative result marks a root.
        /// </summary>
        protected abstract int GetParentIndex(int nodeIndex);

        /// <summary>
        /// Invalid nodes get no ring and no band to their parent.
        /// </summary>
        protected abstract bool IsValidNode(int nodeIndex);

        protected virtual void GenerateInternal(Mesh mesh, int numVerticesPerNode, int numNodes)
        {
            _vertexIndex = 0;

            int pointCount = numVerticesPerNode;

            // Set before the node loops, so subclass callbacks made during this call can read the
            // new value.
            _maxRenderDepth = CalculateMaxRenderDepth();

            if (_prevPointCount != numVerticesPerNode)
            {
                _prevPointCount = numVerticesPerNode;
                CalculateShapePoints(numVerticesPerNode);
            }

            for (int i = 0; i < numNodes; ++i)
            {
                if (_indicesPerNode.Count <= i)
                {
                    _indicesPerNode.Add(new List<int>());
                }

                if (IsValidNode(i))
                {
                    float thickness = CalculateThickness(i);

                    int parentIndex = GetParentIndex(i);
                    // Roots, with a negative parent index, keep the ring flat under Vector3.up;
                    // other rings face their parent.
                    Vector3 parentDirection = Vector3.up;
                    if (parentIndex >= 0)
                    {
                        parentDirection = (GetParentPosition(i) - GetPosition(i)).normalized;
                    }

                    GenerateCircularVertices(GetPosition(i), thickness, parentDirection, pointCount, _indicesPerNode[i]);
                }
            }

            int indicesCreated = 0;

            // Stitching waits until every ring exists, so a parent's ring is in place whatever its
            // index.
            for (int i = 0; i < numNodes; ++i)
            {

                if (IsValidNode(i))
                {
                    int parentIndex = GetParentIndex(i);
                    // Both ends must be valid, because an invalid parent wrote no ring this call.
                    if (parentIndex >= 0 && IsValidNode(parentIndex))
                    {
                        var thisIndices = _indicesPerNode[i];
                        var parentIndices = _indicesPerNode[parentIndex];

                        // Each step joins ring points c and c+1 on both rings into a quad of two
                        // triangles. With 8 points that is 7 quads here plus the wrap quad below,
                        // 48 indices in all.
                        for (int c = 0; c < pointCount - 1; ++c)
                        {
                            _indices[indicesCreated++] = thisIndices[c];
                            _indices[indicesCreated++] = parentIndices[c];
                            _indices[indicesCreated++] = parentIndices[c + 1];

                            _indices[indicesCreated++] = thisIndices[c];
                            _indices[indicesCreated++] = parentIndices[c + 1];
                            _indices[indicesCreated++] = thisIndices[c + 1];


                        }


                        //Wrap back to first point
                        _indices[indicesCreated++] = thisIndices[pointCount - 1];
                        _indices[indicesCreated++] = parentIndices[pointCount - 1];
                        _indices[indicesCreated++] = parentIndices[0];

                        _indices[indicesCreated++] = thisIndices[pointCount - 1];
                        _indices[indicesCreated++] = parentIndices[0];
                        _indices[indicesCreated++] = thisIndices[0];
                    }
                }
            }

            // Clearing first means a shorter vertex list cannot leave old triangles pointing past
            // its end.
            mesh.Clear();

            mesh.SetVertices(_vertices, 0, _vertexIndex);
            mesh.SetTriangles(_indices, 0, indicesCreated, subMesh: 0, calculateBounds: true);

            // Normals come before tangents, which Unity derives from them.
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
        }

        private void CalculateShapePoints(int numVertices)
        {
            _shapePoints.Clear();

            for (int i = 0; i < numVertices; ++i)
            {
                // Point i sits at i / n of a full turn, so the points go evenly round the circle.
                float angle = 360f * ((float)i / numVertices) * Mathf.Deg2Rad;
                // Sin goes on X and Cos on Z: with 4 points this gives (0,0,1), (1,0,0), (0,0,-1),
                // (-1,0,0).
                Vector3 circlePoint = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));
                _shapePoints.Add(circlePoint);
            }
        }

        /// <summary>
        /// Writes numVertices template points, each scaled by radius, turned so the template's up
        /// axis points along direction, and moved to center; indices[i] receives the buffer index
        /// of point i.
        /// </summary>
        private void GenerateCircularVertices(Vector3 center, float radius, Vector3 direction, int numVertices, List<int> indices)
        {
            // Calculate the rotation quaternion
            Quaternion rotation = Quaternion.FromToRotation(Vector3.up, direction);

            for (int i = 0; i < numVertices; i++)
            {
                Vector3 point = _shapePoints[i];
                point *= radius;
                point = rotation * point;
                point += center;
                _vertices[_vertexIndex++] = point;

                // Appends on first use and overwrites on later calls, so indices[i] always names
                // this call's vertex.
                if (indices.Count <= i)
                {
                    indices.Add(_vertexIndex - 1);
                }
                else
                {
                    indices[i] = _vertexIndex - 1;
                }
            }
        }
    }
}
