/*
 * Shows a pooled tap effect where a touch ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LORBEVIA
{
    public class TapEffectManager : MonoBehaviour
    {
        #region variables

        /// <summary>
        /// エフェクトのプール
        /// </summary>
        [SerializeField]
        RecycleEffectPool effectPool;

        /// <summary>
        /// エフェクトの親オブジェクト
        /// </summary>
        [SerializeField]
        Transform effectParent;

        #endregion

        #region functions

        void Update() {
            var phase = TouchControl.GetPhase();
            // Reacts to release rather than press, so one effect appears per completed touch.
            if( phase == TouchControl.TouchControlPhase.Ended ) {

                Vector3 pos = TouchControl.GetPosition();

                Camera cameraObject = Camera.main;

                // Without a main camera, no effect is taken from the pool.
                if( cameraObject == null ) { return; }

                // The touch position goes to world space and back to screen space through the same
                // camera, and the result becomes the effect's position.
                var wPos = cameraObject.ScreenToWorldPoint( pos );
                var sPos = RectTransformUtility.WorldToScreenPoint( Camera.main, wPos );

                // Each tap takes an object from effectPool, parented under effectParent.
                GameObject effectObj = effectPool.GetEffectObj( effectParent );
                effectObj.transform.position = sPos;

            }
        }

        #endregion
    }
}
