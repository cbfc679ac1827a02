/*
 * Quits the application when this component's Start runs.
 */
using UnityEngine;

namespace Velocity.Code.Util
{
    public class OnStartKillApplication : MonoBehaviour
    {
        private void Start()
        {
            Application.Quit();
        }
    }
}
