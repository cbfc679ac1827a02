/*
 * Makes an object start at a source transform's pose and glide back to its own scene pose. Awake
 * records the original pose and snaps to the source. Update then advances a 0 to 1 phase, easing
 * position with SmoothStep and turning rotation linearly, and stops once the phase reaches 1.
 */
using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    public class LerpFromPreviousObjectPosition : MonoBehaviour
    {
        [SerializeField] private float _speed = 1f;
        [SerializeField] private Transform _sourceObject;


        private Vector3 _originalPosition;
        private Quaternion _originalRotation;
        private float phase = 0;
        
        private void Awake()
        {
            _originalPosition = transform.position;
            _originalRotation = transform.rotation;
            transform.position = _sourceObject.transform.position;
            transform.rotation = _sourceObject.transform.rotation;
        }

        private void Update()
        {
            if (phase >= 1)
                return;

            // A speed of 0.5 makes the trip last two seconds.
            phase += Time.deltaTime * _speed;
            transform.position = Vector3.Lerp(_sourceObject.position, _originalPosition, Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(phase)));
            transform.rotation = Quaternion.Lerp(_sourceObject.rotation, _originalRotation, phase);
        }
    }
}
