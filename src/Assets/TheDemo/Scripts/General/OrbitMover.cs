using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    /// <summary>
    /// Moves along a Lissajous-like path, one sine or cosine per axis.
    /// </summary>
    public class OrbitMover : MonoBehaviour
    {
        // Define variables to store the range and speed of orbital movement
        [SerializeField] private Vector3 _range;
        [SerializeField] private Vector3 _speed;
        [SerializeField] private Vector3 _orbitOrigin;

        // Update is called once per frame
        void Update()
        {
            // Calculate the new position using trigonometric functions
            float x = Mathf.Sin(Time.time * _speed.x);
            // The negated cosine puts the object at origin Y minus range Y at time zero.
            float y = -Mathf.Cos(Time.time * _speed.y);
            float z = Mathf.Cos(Time.time * _speed.z);

            // Scale the position by the given range
            float newX = _range.x * x + _orbitOrigin.x;
            float newY = _range.y * y + _orbitOrigin.y;
            float newZ = _range.z * z + _orbitOrigin.z;

            // Update the object's position
            transform.position = new Vector3(newX, newY, newZ);
        }
    }
}
