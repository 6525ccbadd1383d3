using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	/// <summary>
	/// フェードトランジション処理
	/// </summary>
	public class TransitionFade : TransitionBase
	{
		/// <summary>
		/// アルファ値
		/// </summary>
		[SerializeField]
		private float alpha;

		/// <summary>
		/// 適用色
		/// </summary>
		[SerializeField]
		private Color color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

		/// <summary>
		/// 適用対象
		/// </summary>
		[SerializeField]
		private Image image;

		/// <summary>
		/// 色設定
		/// </summary>
		/// <param name="targetColor">ターゲットColor</param>
		public void SetColor(Color targetColor)
		{
			color = targetColor;
		}

		/// <summary>
		/// インアニメーション開始
		/// </summary>
		/// <param name="duration">時間</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		public override void StartIn(float duration = 0, Action finishedCallback = null)
		{
			StartInternal(Mode.In, duration, finishedCallback);
		}
		
		/// <summary>
		/// アウトアニメーション開始
		/// </summary>
		/// <param name="duration">時間</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		public override void StartOut(float duration = 0, Action finishedCallback = null)
		{
			StartInternal(Mode.Out, duration, finishedCallback);
		}

		/// <summary>
		/// 処理開始
		/// </summary>
		/// <param name="targetMode">対象のモード</param>
		/// <param name="duration">時間</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		private void StartInternal(Mode targetMode, float duration, Action finishedCallback)
		{
			finished = false;
			this.mode = targetMode;

			float targetAlpha = ((this.mode == Mode.In) ? 0.0f : 1.0f);

			if (image != null)
			{
				image.gameObject.SetActive(true);
			}

			StartCoroutine(Internal(targetMode, targetAlpha, duration, finishedCallback));
		}

		/// <summary>
		/// トランジション処理
		/// </summary>
		/// <param name="targetMode">イン／アウト</param>
		/// <param name="targetAlpha">ターゲットアルファ</param>
		/// <param name="duration">時間</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		/// <returns>コルーチン用列挙値</returns>
		public virtual IEnumerator Internal(Mode targetMode, float targetAlpha, float duration, Action finishedCallback)
		{
			float startAlpha = alpha;

			if (startAlpha == targetAlpha)
			{
				finished = true;
				if (finishedCallback != null)
				{
					finishedCallback();
				}
				yield break;
			}

			float timer = 0.0f;
			while (timer < duration)
			{
				float t = timer / duration;
				timer += Time.deltaTime;

				t = Mathf.Clamp01(t);
				alpha = Mathf.Lerp(startAlpha, targetAlpha, t);

				yield return null;
			}
			alpha = targetAlpha;

			finished = true;

			// コールバック時は即時コールバック
			if (finishedCallback != null)
			{
				finishedCallback();
			}

			// インならイメージを非表示にして影響をなくす
			if ((image != null) && (targetMode == Mode.In))
			{
				image.gameObject.SetActive(false);
			}			
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Start()
		{
			if (image != null)
			{
				image.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 毎フレームの更新処理
		/// </summary>
		private void Update()
		{
			if (image != null)
			{
				image.color = new Color(color.r, color.g, color.b, alpha);
			}
		}
	}
}
