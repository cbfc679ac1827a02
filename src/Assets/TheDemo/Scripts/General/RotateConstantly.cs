using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    public class RotateConstantly : MonoBehaviour
    {
        /// <summary>
        /// Angular speeds in degrees per second around the object's own local axes.
        /// </summary>
        [SerializeField] private float _x = 90f;
        [SerializeField] private float _y = 90f;
        [SerializeField] private float _z = 90f;

        // Update is called once per frame
        void Update()
        {
            // Calculate quaternion rotation using Euler angles
            Quaternion rotation = Quaternion.Euler(_x * Time.deltaTime, _y * Time.deltaTime, _z * Time.deltaTime);

            // Apply rotation to object
            transform.rotation = transform.rotation * rotation;
        }
    }
}
