/*
 * Counts frames over half-second periods of real time and exposes the rate as Current, refreshed
 * at the end of each period. Because it uses realtimeSinceStartup, timeScale has no effect on it.
 */
using UnityEngine;

namespace LORBEVIA {
    public class CalculateFPS : MonoBehaviour {
        private const float FpsMeasurePeriod = 0.5f;
        private int fpsAccumulator = 0;
        private float fpsNextPeriod = 0;
        private int currentFps;

        public int Current {
            get { return currentFps; }
        }

        void Start() {
            fpsNextPeriod = Time.realtimeSinceStartup + FpsMeasurePeriod;
        }

        void OnApplicationPause(bool pauseStatus) {
            if (!pauseStatus) {
                //再開時
                fpsNextPeriod = Time.realtimeSinceStartup + FpsMeasurePeriod;
            }
        }

        void Update() {
            fpsAccumulator++;
            if (Time.realtimeSinceStartup > fpsNextPeriod) {
                // For example, 30 frames in a 0.5 s period give 30 / 0.5 = 60.
                currentFps = (int)(fpsAccumulator / FpsMeasurePeriod);
                fpsAccumulator = 0;
                // Adding the period, instead of restarting from now, keeps the periods on a fixed
                // grid. After a pause, OnApplicationPause rebases that grid.
                fpsNextPeriod += FpsMeasurePeriod;
            }
        }
    }
}
