/*
 * Samples points on the surface of an origin-centered sphere of the given radius, instead of
 * inside the box.
 */
using UnityEngine;

namespace Assets.TheDemo.Scripts.SpaceColonization
{
    [System.Serializable]
    public class SCGroundVinesBuilderSpherical : SCGroundVinesBuilder
    {
        [SerializeField] private float _radius = 25f;

        protected override Vector3 GetRandomPoint()
        {
            return Random.onUnitSphere * _radius;
        }
    }
}
