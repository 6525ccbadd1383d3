/*
 * Keeps this object's scale matched to a canvas every frame.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class SyncCanvasScale : MonoBehaviour
    {
        #region variables

        [SerializeField]
        GameObject canvas;

        [SerializeField]
        float referencePixelsPerUnit = 100;

        #endregion

        #region functions

        // Update is called once per frame
        void Update() {
            Sync();
        }

        void Sync() {
            // With no canvas assigned, the scale is left as it is.
            if( canvas != null ) {
                // Multiplies the canvas scale by referencePixelsPerUnit. For example, a canvas at
                // 0.01 with the default of 100 gives this object a scale of 1.
                transform.localScale = canvas.transform.localScale * referencePixelsPerUnit;

            }
        }

        #endregion
    }
}
