/*
 * Seeds a space colonization run inside a box. Attractors are spread uniformly through the bounds,
 * and growth starts either from one root at the inherited root position or from several roots on
 * the bottom face. GetRandomPoint is the sampling hook for both, so a subclass that overrides it
 * changes attractor placement and also the X and Z of multiple roots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.TheDemo.Scripts.SpaceColonization
{
    [System.Serializable]
    public class SCGroundVinesBuilder : SCTreeBuilder
    {
        [SerializeField] private Bounds _bounds = new Bounds(Vector3.zero, Vector3.one * 15f);
        [Tooltip("Number of rootnodes from which vines start to grow. If only one, then we place it in middle of grond level inside the bounds, otherwise we place them in random positions on bottom of the bounds.")]
        [SerializeField] private int _numberOfRootNodes = 1;

        protected override void GenerateAttractors()
        {

            // The list is created if missing and then emptied, so repeated initialization does not
            // pile up attractors.
            if (_attractors == null)
                _attractors = new List<SCAttractor>();

            _attractors.Clear();
            for (int i = 0; i < _numAttractors; ++i)
            {
                var position = GetRandomPoint(); 

                _attractors.Add(new SCAttractor(position, _attractorInfluenceDistance));
            }

        }

        protected virtual Vector3 GetRandomPoint()
        {
            return new Vector3(Random.Range(_bounds.min.x, _bounds.max.x),
                                                             Random.Range(_bounds.min.y, _bounds.max.y),
                                                             Random.Range(_bounds.min.z, _bounds.max.z));
        }
        protected override void GenerateInitialNodes()
        {
            if (_nodes == null)
                _nodes = new List<SCNode>();

            _nodes.Clear();
            // Zero or negative counts also give a single root, placed at the inherited
            // _treeRootPosition.
            if(_numberOfRootNodes <= 1)
            {
                _nodes.Add(new SCNode(_treeRootPosition, -1, -1));
            }
            else
            {
                // Roots take a random point like the attractors, moved down onto the bottom of the
                // bounds.
                for (int i = 0; i < _numberOfRootNodes; ++i)
                {
                    var position = GetRandomPoint();
                    // Only Y is forced; X and Z stay where GetRandomPoint put them, even under an
                    // override.
                    position.y = _bounds.min.y;

                    _nodes.Add(new SCNode(position, -1, -1));
                }
            }
        }
    }
}
