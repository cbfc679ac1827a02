/*
 * Moves the object at a fixed per-second velocity, scaled by each frame's duration.
 */
using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    class ConstantMover : MonoBehaviour
    {
        [SerializeField] private Vector3 _speed;

        private void Update()
        {
            transform.position += _speed * Time.deltaTime;
        }
    }
}
