/*
 * Sets a RectTransform's width to its height times the main camera's aspect, so height 1080 at
 * 16:9 becomes width 1920.
 */
using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    class WorldSpaceUIToFullscreen : MonoBehaviour
    {
        void Awake()
        {
            var rt = GetComponent<RectTransform>();
            float width = rt.rect.height * Camera.main.aspect;
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
    }
}
