// Stand-in for the Unity packages that src/ uses (TextMeshPro, Cinemachine, EasyButtons), not the
// packages themselves: only the members that the scripts call.
using System;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}

namespace Unity.Cinemachine
{
    /// <summary>
    /// The camera of highest priority is the live one; no blending is done here.
    /// </summary>
    public class CinemachineCamera : MonoBehaviour
    {
        public int Priority;
    }
}

namespace EasyButtons
{
    /// <summary>
    /// Shows the method as a button in the inspector; Host.PressButton clicks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
    }
}
