/*
 * Seeds a tree shape: attractors fill a sphere around the origin, and growth starts from one root.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.TheDemo.Scripts.SpaceColonization
{
    [System.Serializable]
    public class SCTreeBuilder : SpaceColonizationSystem
    {
        [SerializeField] protected int _numAttractors = 100;
        [SerializeField] protected float _treeBoundsRange = 25f;
        /// <summary>
        /// The default root (0, 25, 0) sits exactly at the top of the default 25-unit attractor
        /// sphere.
        /// </summary>
        [SerializeField] protected Vector3 _treeRootPosition = new Vector3(0, 25f, 0);

        protected override void GenerateAttractors()
        {

            if (_attractors == null)
                _attractors = new List<SCAttractor>();

            _attractors.Clear();
            for (int i = 0; i < _numAttractors; ++i)
            {
                // Random.insideUnitSphere scaled by the range samples the whole ball, not just its
                // surface.
                var position = Random.insideUnitSphere * _treeBoundsRange;

                _attractors.Add(new SCAttractor(position, _attractorInfluenceDistance));
            }

        }

        protected override void GenerateInitialNodes()
        {
            if (_nodes == null)
                _nodes = new List<SCNode>();

            _nodes.Clear();
            _nodes.Add(new SCNode(_treeRootPosition, -1, -1));
        }
    }
}
