using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    /// <summary>
    /// Turns around a world-space axis at the given degrees per second.
    /// </summary>
    public class RotateConstantlyAroundAxis : MonoBehaviour
    {
        [SerializeField] private Vector3 _axis = Vector3.up;
        [SerializeField] private float _speed = 90f;

        // Update is called once per frame
        void Update()
        {
            // Calculate quaternion rotation around the axis
            Quaternion rotation = Quaternion.AngleAxis(_speed * Time.deltaTime, _axis);

            // Apply rotation to object
            transform.rotation = rotation * transform.rotation;
        }
    }
}
