/*
 * Places a resume drop item near an enemy, reusing an inactive item from its pool before
 * instantiating a new one. The item starts at the enemy position plus spawnBaseOffset and a random
 * offset within ±spawnSpread. It is then thrown to the enemy position plus dropBaseOffset and a
 * random offset within ±dropSpread. After landing, the item deactivates itself, which returns it
 * to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    public class DropResumeCreator : MonoBehaviour
    {
        [SerializeField]
        private GameObject itemPrefab = null;

        [SerializeField]
        private Vector3 spawnBaseOffset = Vector3.zero;

        [SerializeField]
        private Vector2 spawnSpread = Vector2.zero;

        [SerializeField]
        private Vector3 dropBaseOffset = Vector3.zero;

        [SerializeField]
        private Vector2 dropSpread = Vector2.zero;

        [SerializeField]
        private Transform dropItemLayer = null;

        private List<DropItemResume> resumeItemList = new List<DropItemResume>();

        public void CreateDropResume(Vector3 enemyPos)
        {
            // 回転するアニメーションのアイテムはオブジェククトを再利用
            DropItemResume resume = GetEmptyReumeObj();
            GameObject resumeObject;
            if (resume == null)
            {
                // 空がなければ生成
                resumeObject = GameObject.Instantiate(itemPrefab, dropItemLayer);
                resume = resumeObject.GetComponent<DropItemResume>();
                // New items join the pool, which never shrinks, so it grows to the largest number
                // of resumes active at once.
                resumeItemList.Add(resume);
            }
            else
            {
                resumeObject = resume.gameObject;
                // Reactivating marks the item as in use, since the pool search skips active
                // objects.
                resumeObject.SetActive(true);
            }

            Vector3 spawnOffset =
                new Vector3(UnityEngine.Random.Range(-spawnSpread.x, spawnSpread.x),
                UnityEngine.Random.Range(-spawnSpread.y, spawnSpread.y),
                0f);
            // 初期位置
            resumeObject.transform.position = enemyPos + spawnBaseOffset + spawnOffset;

            Vector3 dropOffset = new Vector3(
                UnityEngine.Random.Range(-dropSpread.x, dropSpread.x),
                UnityEngine.Random.Range(-dropSpread.y, dropSpread.y),
                0f);

            Vector3 dropPos = enemyPos + dropBaseOffset + dropOffset;
            resume.SetInfo(dropPos);
        }

        private DropItemResume GetEmptyReumeObj()
        {
            // The first inactive item wins; returns null when every item is active or the pool is
            // empty.
            foreach(var resume in resumeItemList)
            {
                if(resume.gameObject.activeInHierarchy) { continue; }
                return resume;
            }
            return null;
        }
    }
}
