/*
 * A growth target point. A node is influenced only when strictly closer than the influence range,
 * so with range 3 a node exactly 3 away is not.
 */
using UnityEngine;

namespace Assets.TheDemo.Scripts.SpaceColonization
{
    [System.Serializable]
    public class SCAttractor
    {
        private float _influenceRange;

        public Vector3 Position => _position;

        private Vector3 _position;

        public SCAttractor(Vector3 position, float influenceRange)
        {
            _position = position;
            _influenceRange = influenceRange;
        }

        public bool IsInInfluenceRange(Vector3 position)
        {
            return Vector3.Distance(position, _position) < _influenceRange;
        }
    }
}
