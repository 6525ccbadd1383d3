/*
 * Animation-event movement commands built on iTween: moving up to the first target, returning to
 * the parent's origin, and fleeing left off screen. Each command works out its goal and passes it
 * to MoveTo, which builds the iTween argument table.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>
    /// 移動コマンドシリーズ
    /// </summary>
    public class MoveAnimationCommands : CommandBase
    {
        /// <summary>
        /// 画面外に出ていったと判定される座標
        /// </summary>
        private static readonly float DeadPosX = -6f;

        /// <summary>
        /// 逃走時の効果音名
        /// </summary>
        private static readonly string EscapeSEName = "se029";

        /// <summary>
        /// トゥイーンの計算アルゴ
        /// </summary>
        private iTween.EaseType tweenEaseType = iTween.EaseType.easeOutCubic;

        /// <summary>
        /// 目の前の敵へ向かう
        /// </summary>
        /// <param name="time"></param>
        public void MoveToEnemy(float time)
        {
            // Stops one sprite width to the left of the first target; for example, a target at x
            // 2.0 with a width of 0.8 gives 1.2. At least one target is required.
            var pos = BattleInfo.TargetUnits[0].gameObject.transform.position;
            pos.x -= UnitSprite.GetWidth();

            MoveTo(transform.position, pos, time, false, tweenEaseType);
        }

        /// <summary>
        /// デフォルト座標に戻る
        /// </summary>
        /// <param name="time"></param>
        public void BackToDefaultPosition(float time)
        {
            // Any running move tween is cancelled first so that two moves don't conflict; the goal
            // is local zero, which is the parent's origin.
            iTween.Stop(gameObject, "move");
            MoveTo(transform.localPosition, Vector3.zero, time, true, tweenEaseType);
        }

        /// <summary>
        /// 左へ逃げ去る
        /// </summary>
        /// <param name="time"></param>
        public void Escape(float time)
        {
            iTween.Stop(gameObject, "move");
            var pos = transform.position;
            pos.x = DeadPosX;

            // Moves linearly to world x -6 after a 0.01 second delay while y stays the same; the
            // sound plays at once, not when the move ends.
            MoveTo(transform.position, pos, time, false, iTween.EaseType.linear, "", 0.01f);

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(EscapeSEName, string.Empty);
        }

        /// <summary>
        /// 移動処理共通
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="time"></param>
        /// <param name="isLocal"></param>
        /// <param name="easeType"></param>
        /// <param name="callback"></param>
        private void MoveTo(Vector2 from, Vector2 to, float time, bool isLocal, iTween.EaseType easeType, string callback = "", float delay = 0f)
        {
            // The parameters are Vector2, so only x and y are tweened and z is left unchanged.
            // Setting ignoreTimeScale to false makes the move follow Time.timeScale.
            Hashtable param = new Hashtable();
            param.Add("x", to.x);
            param.Add("y", to.y);
            param.Add("time", time);
            param.Add("isLocal", isLocal);
            param.Add("easetype", easeType);
            param.Add("ignoreTimeScale", false);
            param.Add("delay", delay);

            // 完了コールバック
            if (!string.IsNullOrEmpty(callback))
            {
                // iTween calls the method named by oncomplete on oncompletetarget when the tween
                // ends; an empty name adds no callback.
                param.Add("oncompletetarget", gameObject);
                param.Add("oncomplete", callback);
            }

            iTween.MoveTo(gameObject, param);
        }
    }
}
