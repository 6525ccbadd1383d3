/*
 * Polls the referenced particle system every frame and, once it and its children are no longer
 * alive, either deactivates the GameObject so it can be reused or destroys it.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// パーティクルの再生が終了したら停止させて破棄する
    /// </summary>
    public class AutoParticleDestroyer : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem particle;

        [SerializeField]
        [Header("再利用する場合は非アクティブにするだけ")]
        private bool isReuse = true;

        /// <summary>
        /// ここで破棄
        /// </summary>
        private void Update()
        {
            // IsAlive(true) also checks child particle systems, so a nested effect keeps the
            // object in place until every part has finished.
            if (particle.IsAlive(true))
            {
                return;
            }
            else
            {
                if (isReuse)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
