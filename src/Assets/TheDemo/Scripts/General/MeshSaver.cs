/*
 * Holds only a serialized save path for a mesh asset and declares no methods.
 */
using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    public class MeshSaver : MonoBehaviour
    {
        [SerializeField] private string _savePath = "Assets/GeneratedMesh.asset";
    }
}
