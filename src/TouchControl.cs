/*
 * Reads the pointer for TouchControlManager and TapEffectManager: the first touch when there is one,
 * else mouse button 0. GetPhase tells whether the pointer went down, is held (down or moving), went up
 * or was cancelled this frame; GetPosition gives its screen position in pixels (on the Ended frame, the
 * release position).
 */
using UnityEngine;

namespace LORBEVIA
{
    public static class TouchControl
    {
        public enum TouchControlPhase
        {
            None,
            Began,
            Moved,      // 押下中または移動中
            Ended,
            Canceled,
        }

        public static TouchControlPhase GetPhase()
        {
            if (Input.touchCount > 0)
            {
                switch (Input.GetTouch(0).phase)
                {
                    case TouchPhase.Began: return TouchControlPhase.Began;
                    case TouchPhase.Ended: return TouchControlPhase.Ended;
                    case TouchPhase.Canceled: return TouchControlPhase.Canceled;
                    default: return TouchControlPhase.Moved;
                }
            }
            if (Input.GetMouseButtonDown(0)) { return TouchControlPhase.Began; }
            if (Input.GetMouseButtonUp(0)) { return TouchControlPhase.Ended; }
            if (Input.GetMouseButton(0)) { return TouchControlPhase.Moved; }
            return TouchControlPhase.None;
        }

        public static Vector3 GetPosition()
        {
            if (Input.touchCount > 0)
            {
                return Input.GetTouch(0).position;
            }
            return Input.mousePosition;
        }
    }
}
