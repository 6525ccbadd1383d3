/*
 * Moves its object along a parabola to a world target over about time seconds, then calls
 * OnThrowFinished. Throw records the start point as offset and restarts the ThrowMove coroutine.
 */
using UnityEngine;
using System.Collections;

namespace LORBEVIA
{
    public class ParabolaThrower : MonoBehaviour
    {
        [SerializeField]
        private float time = 1.0f;
        [SerializeField]
        private float throwDegree = 60.0f;
        private float degree;
        public System.Action OnThrowFinished = () => { };
        private Vector3 offset = Vector3.zero;
        private Vector3 target = Vector3.zero;

        public void Throw(Vector3 target)
        {
            // The coroutine is started and stopped by name, since a string StopCoroutine only
            // stops coroutines started by string. A new throw therefore cancels one already
            // running.
            StopCoroutine("ThrowMove");

            offset = transform.position;
            this.target = target - offset;
            degree = throwDegree;

            StartCoroutine("ThrowMove");
        }

        private IEnumerator ThrowMove()
        {
            Vector3 tmpTarget = target;
            if(target.x < 0)
            {
                tmpTarget.x = Mathf.Abs(target.x);
            }

            // r is the launch slope and a fits y = a·x² + r·x through the target. At 45 degrees r
            // is 1; a target 2 to the right at the same height gives a = -0.5, so the arc peaks
            // 0.5 high at x = 1.
            float r = Mathf.Tan(degree * Mathf.Deg2Rad);
            float a = (tmpTarget.y - r * tmpTarget.x) / (tmpTarget.x * tmpTarget.x);

            Vector3 addVec = Vector3.zero;

            // The curve is computed for positive x and mirrored by sign for targets to the left.
            int sign = transform.position.x <= target.x + offset.x ? 1 : -1;
            float goal = Mathf.Abs(target.x);
            float lenX = Mathf.Abs(transform.position.x - (target.x + offset.x));

            // Horizontal speed spreads the distance over time seconds. Frame steps can overshoot
            // the goal, so the position is snapped to the exact target after the loop.
            float speed = lenX / time;

            for (float x = 0; x < goal; x += speed * Time.deltaTime)
            {
                float y = a * x * x + r * x;

                addVec.x = sign * x;
                addVec.y = y;

                transform.position = addVec + offset;
                yield return null;
            }

            transform.position = target + offset;

            // 完了コールバック
            OnThrowFinished();
        }

        private void OnDestroy()
        {
            StopCoroutine("ThrowMove");
            OnThrowFinished = null;
        }
    }
}
