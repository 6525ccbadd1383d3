/*
 * Singleton that switches to the maintenance scene list configured in the inspector when
 * StartMaintenance is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LORBEVIA
{
    public class MaintenanceStarter : SingletonMonoBehaviour<MaintenanceStarter>
    {
        [SerializeField]
        SceneList maintenanceScene;

        //------------------------------

        public void StartMaintenance() {
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene( maintenanceScene );
        }
    }
}
