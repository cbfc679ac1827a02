/*
 * Switches between serialized Cinemachine cameras by priority, giving the camera at CameraIndex
 * priority 1 and all others 0. SetCameraIndex and OnValidate clamp the index into the list, and
 * Update applies it only when it changed.
 */
using Unity.Cinemachine;
using System.Collections.Generic;
using UnityEngine;

namespace Velocity.Code.Util
{
    public class CinemachineCameraSelector : MonoBehaviour
    {
        [SerializeField] private List<CinemachineCamera> Cameras;

        public int CameraIndex = 0;

        public void SetCameraIndex(int index)
        {
            if (index < 0)
                index = 0;
            // With an empty list, the index ends at -1 and Update's loop does nothing.
            if (index > Cameras.Count - 1)
                index = Cameras.Count - 1;
            CameraIndex = index;
        }

        private void OnValidate()
        {
            if (CameraIndex < 0)
                CameraIndex = 0;
            if (CameraIndex > Cameras.Count - 1)
                CameraIndex = Cameras.Count - 1;
        }

        /// <summary>
        /// Starts at -1 so the first Update always sets the priorities.
        /// </summary>
        private int _previousCameraIndex = -1;

        private void Update()
        {
            // if change in camera index, set the cameras and priority accordingly
            if (CameraIndex != _previousCameraIndex)
            {
                for (int i = 0; i < Cameras.Count; i++)
                {
                    if (i == CameraIndex)
                        Cameras[i].Priority = 1;
                    else
                        Cameras[i].Priority = 0;
                }
                _previousCameraIndex = CameraIndex;
            }
        }
    }
}
