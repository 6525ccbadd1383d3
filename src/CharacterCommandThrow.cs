/*
 * Throws one projectile from this character at each target unit, with an optional launch effect.
 * Projectiles live under the battle effect layer and are pooled. When a projectile's tween
 * finishes, OnAnimationFinished deactivates it, and GetThrowObj reuses inactive projectiles before
 * creating new ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORBEVIA
{
    public class CharacterCommandThrow : CommandBase {

        private static readonly int ThrowObjSortOrder = 240;

        [SerializeField]
        private GameObject throwPrefab;
        [SerializeField]
        private GameObject throwEffectPrefab;
        [SerializeField]
        private Vector3 throwObjOffset;
        [SerializeField]
        private Vector3 throwEffectOffset;

        private List<GameObject> throwObjList = new List<GameObject>();

        public void Throw(float time)
        {
            if(throwEffectPrefab != null)
            {
                GameObject effect = Instantiate(throwEffectPrefab, Animator.battleUtility.EffectLayer);
                effect.transform.position = transform.position + throwEffectOffset;
            }

            for(int i = 0; i < BattleInfo.TargetUnits.Length; i++)
            {
                Throw(time, BattleInfo.TargetUnits[i].transform.position);
            }
        }

        private void Throw(float time, Vector3 to)
        {
            // Gets the first inactive pooled projectile, or null when every one is still in
            // flight.
            GameObject throwObj = GetThrowObj();

            if(throwObj != null)
            {
                throwObj.SetActive(true);            
            }
            else
            {
                throwObj = Instantiate(throwPrefab, Animator.battleUtility.EffectLayer);
                // New projectiles get sorting order 240 and join the pool; reused ones keep
                // theirs.
                throwObj.GetComponent<SpriteRenderer>().sortingOrder = ThrowObjSortOrder;
                throwObjList.Add(throwObj);
            }

            Vector3 from = transform.position;
            throwObj.transform.position = from + throwObjOffset;
            Hashtable hash = new Hashtable();
            hash.Add("position", to);
            hash.Add("time", time);
            hash.Add("islocal", false);
            // The projectile itself is passed to OnAnimationFinished on this object, which
            // deactivates it so it can be reused.
            hash.Add("oncompleteparams", throwObj);
            hash.Add("oncompletetarget", this.gameObject);
            hash.Add("oncomplete", "OnAnimationFinished");
            iTween.MoveTo(throwObj, hash);
        }

        private GameObject GetThrowObj()
        {
            foreach(GameObject obj in throwObjList)
            {
                if(!obj.activeInHierarchy)
                {
                    return obj;
                }
            }

            return null;
        }

        private void OnDestroy()
        {
            // Projectiles are parented to the effect layer, not to this object, so they must be
            // destroyed here or they would outlive it.
            if(throwObjList.Count > 0)
            {
                for (int i = 0; i < throwObjList.Count; i++)
                {
                    Destroy(throwObjList[i]);
                }
                throwObjList.Clear();
            }
        }

        private void OnAnimationFinished(GameObject obj)
        {
            obj.SetActive(false);
        }

    }
}
