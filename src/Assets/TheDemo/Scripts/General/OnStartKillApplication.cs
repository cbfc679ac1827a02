/*
 * Quits the application on Start; Unity ignores Application.Quit in the editor.
 */
using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    class OnStartKillApplication : MonoBehaviour
    {
        private void Start()
        {
            Application.Quit();
        }
    }
}
