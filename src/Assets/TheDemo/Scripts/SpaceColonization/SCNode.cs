/*
 * One point of a growth graph, linked by integer indices into the owning system's node list: a
 * parent index, which is -1 for roots, and a list of child indices. Depth counts steps from a
 * root, and roots built with parent depth -1 get depth 0. The influencing-attractor list is
 * scratch data rebuilt every step. The child depth is a cached subtree height that the system
 * writes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.TheDemo.Scripts.SpaceColonization
{
    [System.Serializable]
    public class SCNode
    {
        public List<int> ChildIndices => _childIndices;
        public Vector3 Position => _position;
        public IEnumerable<SCAttractor> InfluencingAttractors => _influencingAttractors;
        public int ParentIndex => _parentIndex;
        public int Depth => _depth; 

        [SerializeField] private Vector3 _position;
        [SerializeField] private int _parentIndex;
        [SerializeField] private int _depth;

        [SerializeField] private List<SCAttractor> _influencingAttractors = new();
        [SerializeField] private List<int> _childIndices = new();

        [SerializeField] private int _childDepth = -1;

        /// <summary>
        /// Child indices go into a new list, so the copy does not share it; influencing attractors
        /// start empty.
        /// </summary>
        public SCNode(SCNode source)
        {
            _position = source._position;
            _parentIndex = source._parentIndex;
            _depth = source._depth;

            _childDepth = source._childDepth;

            _childIndices = new List<int>();
            _childIndices.AddRange(source._childIndices);
        }

        public SCNode(Vector3 position, int parentIndex, int parentDepth)
        {
            _position = position;
            _parentIndex = parentIndex;

            _depth = parentDepth + 1;
            _childDepth = -1;
        }

        /// <summary>
        /// Returns the cached value, which is -1 until SetChildDepth runs.
        /// </summary>
        public int GetChildDepth(int limitChildDepth = 100000, bool forceRecalculate = false)
        {
            return _childDepth;
        }

        public void ResetInfluencingAttractors()
        {
            _influencingAttractors.Clear();
        }

        public void AddInfluencingAttractor(SCAttractor attractor)
        {
            _influencingAttractors.Add(attractor);
        }

        internal int AddChild(int childIndex)
        {
            _childIndices.Add(childIndex);
            // Returns the child's slot in this node's list, not its index in the system.
            return _childIndices.Count - 1;
        }

        internal int GetChildCount()
        {
            return _childIndices.Count;
        }

        internal void SetChildDepth(int childDepth)
        {
            _childDepth = childDepth;
        }
    }
}
