/*
 * Rotates a point about an origin by a rotation blended from rot1 at the origin to rot2 at the
 * radius and beyond.
 */
using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    public static class PointDistorterUtil
    {
        public static Vector3 RotationDistortion(Vector3 p, Quaternion rot1, Quaternion rot2, float radius, Vector3 distortionOrigin)
        {
            // Distance 5 with radius 10 gives t = 0.5.
            float t = Mathf.Clamp01(Vector3.Distance(p, distortionOrigin) / radius);
            return (Quaternion.Lerp(rot1, rot2, t) * (p - distortionOrigin)) + distortionOrigin;
        }
    }
}
