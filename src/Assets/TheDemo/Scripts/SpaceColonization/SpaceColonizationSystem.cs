/*
 * Runs a space colonization growth. Initialize lets a subclass seed attractors and root nodes.
 * Each SimulateStep then assigns attractors to nodes in range, grows at most one child per
 * influenced node toward the mean of its attractors, appends the children, removes attractors
 * within the kill distance of them, and refreshes every node's cached subtree height. Nodes refer
 * to each other by position in _nodes, so simulation only appends to it. Open and closed modes
 * differ in how attractors are assigned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.TheDemo.Scripts.SpaceColonization
{
    [System.Serializable]
    public abstract class SpaceColonizationSystem
    {
        [Tooltip("Open systems remove attractors as soon as we get to certain distance from them, causing more open branching structures such as trees")]
        [SerializeField] protected bool _isOpenSystem = false;
        [Tooltip("Node step is the distance between the spawned nodes")]
        [SerializeField] private float _nodeStep = 0.1f;
        [Tooltip("Allows to blend with angle of previous branch segment, so that we have smoother angle transitions")]
        [Range(0,1)]
        [SerializeField] private float _previousBranchAngleBlendWeight = 0f;

        /// <summary>
        /// SimulateStep does nothing until Initialize sets this.
        /// </summary>
        [SerializeField] private bool _isInitialized = false;

        protected List<SCAttractor> _attractors = new List<SCAttractor>();
        protected List<SCNode> _nodes = new List<SCNode>();

        [SerializeField] protected float _attractorKillDistance = 0.5f;
        [SerializeField] protected float _attractorInfluenceDistance = 3f;

        /// <summary>
        /// The deepest depth among nodes passed to AddNode; roots that subclasses add directly are
        /// not counted.
        /// </summary>
        private int _maxDepth = 0;

        public List<SCNode> Nodes => _nodes;
        public IEnumerable<SCAttractor> Attractors => _attractors;
        public int MaxDepth => _maxDepth;
        public bool IsInitialized => _isInitialized;

        protected abstract void GenerateAttractors();
        protected abstract void GenerateInitialNodes();

        public void Initialize()
        {
            GenerateAttractors();
            GenerateInitialNodes();

            _isInitialized = true;
        }

        protected virtual void UpdateInfluencingAttractors()
        {
            // Influence lists are rebuilt from scratch each step, so attractors removed in the
            // last step drop out.
            foreach (var node in _nodes)
            {
                node.ResetInfluencingAttractors();
            }

            foreach (var attractor in _attractors)
            {
                SCNode minDistanceClosestNode = null;
                float minDistance = float.MaxValue;
                foreach (var node in _nodes)
                {
                    // Closed systems let an attractor influence every node within range. Open
                    // systems give it only to the nearest such node, chosen after the scan.
                    if (attractor.IsInInfluenceRange(node.Position))
                    {
                        float dist = Vector3.Distance(attractor.Position, node.Position);
                        if (dist < minDistance)
                        {
                            minDistance = dist;
                            minDistanceClosestNode = node;
                        }
                        if (_isOpenSystem == false)
                        {
                            node.AddInfluencingAttractor(attractor);
                        }
                    }
                }

                // On ties the first node found is kept, because only strictly smaller distances
                // replace it.
                if (_isOpenSystem && minDistanceClosestNode != null)
                {
                    minDistanceClosestNode.AddInfluencingAttractor(attractor);
                }
            }
        }

        public bool AddNode(SCNode node)
        {
            _nodes.Add(node);
            if (node.Depth > _maxDepth)
                _maxDepth = node.Depth;

            // A kill distance of zero or less turns removal off.
            if (_attractorKillDistance <= 0)
            {
                //No attractor is killed with any new node
                return true;
            }

            //kill the attractors that are close enough to added node!
            for (int i = 0; i < _attractors.Count; ++i)
            {
                if (Vector3.Distance(_attractors[i].Position, node.Position) <= _attractorKillDistance)
                {
                    // Stepping i back re-examines the attractor that shifted into slot i.
                    _attractors.RemoveAt(i--);
                }
            }


            return true;
        }

        public void SimulateStep()
        {
            if (_isInitialized == false)
                return;

            if (_nodes == null || _attractors == null)
                return;

            UpdateInfluencingAttractors();

            // New nodes are queued and added after the loop, because adding to _nodes while
            // enumerating it would throw.
            List<SCNode> growNodes = new List<SCNode>();
            foreach (var node in _nodes)
            {

                SCNode newNode = CalculateNewChildNode(node);
                // A child landing on an existing node's position is dropped; Unity's Vector3 ==
                // compares approximately. Queued children are not checked against each other.
                if (newNode != null && _nodes.Any(n => n.Position == newNode.Position) == false)
                {
                    // Queued nodes are appended in order, so the k-th queued child, counting from
                    // 0, lands at Count + k: with 10 nodes the third queued child gets index 12.
                    node.AddChild(Nodes.Count + growNodes.Count);
                    growNodes.Add(newNode);
                }
            }

            foreach (var newNode in growNodes)
            {
                AddNode(newNode);
            }
            RecalculateChildDepths();
        }

        protected virtual SCNode CalculateNewChildNode(SCNode node)
        {
            Vector3 direction = Vector3.zero;
            int affectCount = 0;
            // Attractor positions are summed to take their average; a node with none returns null
            // and does not grow.
            foreach (var item in node.InfluencingAttractors)
            {
                direction += item.Position;
                affectCount++;
            }

            if (affectCount > 0)
            {
                direction /= affectCount;
                // Attractors at (0,2,0) and (2,2,0) average to (1,2,0). From a node at (1,0,0) the
                // direction is (0,1,0), and a step of 0.1 puts the child at (1,0.1,0).
                direction = (direction - node.Position).normalized;

                if(_previousBranchAngleBlendWeight > 0 && node.ParentIndex >= 0)
                {
                    SCNode parentNode = _nodes[node.ParentIndex];
                    Vector3 previousBranchDirection = (node.Position - parentNode.Position).normalized;

                    // Weight 0.5 with new direction (0,1,0) and previous direction (1,0,0) gives
                    // (0.5,0.5,0), normalized to about (0.71,0.71,0).
                    direction = (direction * (1 - _previousBranchAngleBlendWeight)) + (previousBranchDirection * _previousBranchAngleBlendWeight);
                    direction.Normalize();
                }
                else
                {
                    // Reached for roots and whenever the weight is 0, so with blending off this
                    // logs once for each growing node.
                    Debug.Log("Skip prev branch angle");
                }

                // The parent index comes from a linear IndexOf over all nodes; the child's depth
                // becomes the parent's plus one.
                return new SCNode(node.Position + direction * _nodeStep, Nodes.IndexOf(node), node.Depth);
            }

            return null;
        }

        public void RecalculateChildDepths()
        {
            foreach (var node in Nodes)
            {
                // Each node's height is recomputed from its whole subtree on every step.
                node.SetChildDepth(CalculateChildDepth(node));
            }
        }

        public int CalculateChildDepth(SCNode node)
        {
            // Leaves return 0 and each level adds one: for root, then a, then b, b gets 0, a gets
            // 1 and root gets 2.
            int maxChildDepth = 0;

            foreach (var childIndex in node.ChildIndices)
            {
                var childNode = Nodes[childIndex];
                int childDepth = CalculateChildDepth(childNode);
                maxChildDepth = Mathf.Max(childDepth + 1, maxChildDepth);
            }

            return maxChildDepth;
        }
    }
}
