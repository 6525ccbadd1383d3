/*
 * Command methods for a battle character. They move it toward the first target with small random
 * jitter, spawn a hit effect, take a death effect from the pool, send it to a death position and
 * tween it back to its local origin. All moves go through this class's own iTween MoveTo on this
 * GameObject.
 */
using UnityEngine;
using System.Collections;

namespace LORBEVIA
{
    public class CharacterBaseCommands: CommandBase {

        [SerializeField]
        private bool isCreateEffectToEnemyPos = false;
        [SerializeField]
        private GameObject hitEffect = null;
        [SerializeField]
        private iTween.EaseType tweenEaseType = iTween.EaseType.easeOutCubic;

        [SerializeField]
        private float deadPosX = 4f;
        [SerializeField]
        private float deadOffsetY = 3f;
        [SerializeField]
        private Vector3 effectOffset = Vector3.zero;

        public void MoveToEnemy(float time)
        {
            // Only the first target unit is used. When it has an attack marker, the marker's
            // position replaces the unit's position.
            Vector3 targetPos = BattleInfo.TargetUnits[0].transform.position;
            TargetMarker marker = BattleInfo.TargetUnits[0].AttackMarker;
            if(marker)
            {
                targetPos = marker.Position;
            }

            // Adds up to 0.2 units of random offset on x and y, so repeated moves do not land on
            // exactly the same point.
            Vector3 noize = new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f), 0);
            targetPos = targetPos + noize;

            MoveTo(transform.position, targetPos, time, false, tweenEaseType);
        }

        /// <summary>
        /// 魔法演出用
        /// </summary>
        public void CreateEffectToEnemy()
        {
            Vector3 effectPos = BattleInfo.TargetUnits[0].transform.position;

            // isCreateEffectToEnemyPos chooses between the first target's position and this
            // character's position; effectOffset is added in both cases.
            Vector3 createPos = isCreateEffectToEnemyPos ? effectPos : transform.position;
            Transform effectLayer = Animator.battleUtility.EffectLayer;
            var obj = Instantiate(hitEffect, effectLayer);
            obj.transform.position = createPos + effectOffset;
        }

        public void CreateDeadEffect()
        {
            Transform effectLayer = Animator.battleUtility.EffectLayer;
            var obj = Animator.battleUtility.EffectPool.GetEffectObj(effectLayer);
            // Raises the pooled effect above the character by sprite height times world Y scale.
            // For example, height 2 with scale 0.5 gives an offset of 1.
            float height = UnitSprite.GetHeight();
            Vector3 pos = transform.position;
            Vector3 scale = transform.lossyScale;
            pos.y += height * scale.y;
            obj.transform.position = pos;
        }

        public void MoveToDeadPos(float time)
        {
            Vector3 pos = transform.position;
            // deadPosX is an absolute world X, while deadOffsetY is added to the current Y.
            pos.x = deadPosX;
            pos.y += deadOffsetY;
            MoveTo(transform.position, pos, time, false, iTween.EaseType.linear);
        }

        public void BackToDefaultPosition(float time)
        {
            // Running move tweens are stopped first so they cannot compete with the linear tween
            // to local zero.
            iTween.Stop(this.gameObject, "move");
            MoveTo(transform.localPosition, Vector3.zero, time, true, iTween.EaseType.linear);
        }

        private void MoveTo(Vector2 from, Vector2 to, float time, bool isLocal, iTween.EaseType easeType, bool isIgnoreTimeScale = false, string callback = "")
        {
            Hashtable hash = new Hashtable();

            hash.Add("x", to.x);
            hash.Add("y", to.y);
            hash.Add("time", time);
            hash.Add("isLocal", isLocal);
            hash.Add("easetype", easeType);
            hash.Add("ignoreTimeScale", isIgnoreTimeScale);

            if(!string.IsNullOrEmpty(callback))
            {
                hash.Add("oncompletetarget", gameObject);
                hash.Add("oncomplete", callback);
            }

            iTween.MoveTo(gameObject, hash);
        }
    }
}
