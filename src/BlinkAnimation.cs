/*
 * Flashes the object's SpriteRenderer between white and yellow for 0.4 seconds, then calls the
 * supplied completion action. iTween drives a value from 0 to 1, and BlinkUpdate turns that value
 * into a colour.
 */
using UnityEngine;
using System.Collections;

namespace LORBEVIA
{
    /// <summary>
    /// 点滅演出強制代理クラス
    /// </summary>
    public class BlinkAnimation : MonoBehaviour, IPreliminaryAnimation
    {
        private UnityEngine.SpriteRenderer unitIcon;	//ユニットアイコンのイメージ
        private const float BlinkTime = 0.4f;			//点滅にかかる時間
        private System.Action animationCallback;		//アニメーション完了後に呼ぶメソッド

        /// <summary>
        /// 点滅させる
        /// </summary>
        /// <param name="onFinished">完了後に呼ぶメソッド</param>
        public void PreliminaryOperation(System.Action onFinished){

            //アイコンイメージが存在しないなら、検索
            if(unitIcon == null){
                // Looked up on first use and then kept.
                unitIcon = GetComponent<SpriteRenderer>();
            }

            //コールバックの設定
            animationCallback = onFinished;

            //点滅アニメーション開始
            Hashtable hash = new Hashtable();
            hash.Add("from", 0f);
            hash.Add("to", 1f);
            hash.Add("time",BlinkTime);
            hash.Add("islocal", true);
            hash.Add("onupdate", "BlinkUpdate");
            hash.Add("onupdatetarget", gameObject);
			hash.Add("oncomplete", "OnBlinkAnimFinished");
			hash.Add("oncompletetarget", gameObject);
            
            iTween.ValueTo(gameObject, hash);
        }

        /// <summary>
        /// 点滅アニメーション完了時に呼ばれる
        /// </summary>
        private void OnBlinkAnimFinished(){
            // Runs the onFinished given to the most recent PreliminaryOperation call.
            animationCallback();
        }

        /// <summary>
        /// 点滅の様子を更新
        /// </summary>
        private void BlinkUpdate(float value)
        {
            int blinkCount = 4;
            UnityEngine.Color blinkColor  = UnityEngine.Color.yellow;

            //指定値時間間隔毎に0～1から指定数点滅するため、調整
            float blinkInterval = 1f / blinkCount;

            //取得したトランスペアレント値を元に偶奇点滅
            int num = Mathf.CeilToInt(value / blinkInterval);

            // The quarter index of the value picks the colour: 0 gives 0 and white, 0.1 gives 1
            // and yellow, 0.3 gives 2 and white, 0.6 gives 3 and yellow, and 1 gives 4, so the
            // blink ends on white.
            unitIcon.color =
                (num % 2 == 0 ?
                UnityEngine.Color.white :
                blinkColor);
        }
    }
}
