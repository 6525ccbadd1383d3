using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	/// <summary>
	/// スライドトランジション処理
	/// </summary>
	public class TransitionSlide : TransitionBase
	{
		/// <summary>
		/// インスタート座標
		/// </summary>
		[SerializeField]
		private Vector3 inStartPositon = new Vector3(0, 0.0f, 0.0f);

		/// <summary>
		/// ベース座標
		/// </summary>
		[SerializeField]
		private Vector3 basePositon = new Vector3(0.0f, 0.0f, 0.0f);

		/// <summary>
		/// アウトエンド座標
		/// </summary>
		[SerializeField]
		private Vector3 outEndPositon;

		/// <summary>
		/// 適用対象
		/// </summary>
		[SerializeField]
		private Image image;
		
		/// <summary>
		/// 現在の座標
		/// </summary>
		private Vector3 currentPositon = new Vector3(0.0f, 0.0f, 0.0f);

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
			currentPositon = inStartPositon;
			StartInternal(Mode.Out, duration, finishedCallback);
		}

		/// <summary>
		/// 処理開始
		/// </summary>
		/// <param name="targetMode">対象のモード</param>
		/// <param name="duration">時間</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		private void StartInternal (Mode targetMode, float duration, Action finishedCallback)
		{
			finished = false;
			this.mode = targetMode;
			
			Vector3 targetPositon = ((this.mode == Mode.In) ? outEndPositon : basePositon);

			if (image != null)
			{
				image.gameObject.SetActive(true);
			}

			StartCoroutine(Internal(targetMode, targetPositon, duration, finishedCallback));
		}

		/// <summary>
		/// トランジション処理
		/// </summary>
		/// <param name="targetMode">対象のモード</param>
		/// <param name="targetPositon">ターゲット座標</param>
		/// <param name="duration">時間</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		/// <returns>コルーチン用列挙値</returns>
		public virtual IEnumerator Internal (Mode targetMode, Vector3 targetPositon, float duration, Action finishedCallback)
		{
			Vector3 startPositon = currentPositon;

			if (startPositon == targetPositon)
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
				currentPositon = Vector3.Lerp(startPositon, targetPositon, t);

				yield return null;
			}
			currentPositon = targetPositon;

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
		/// 初期化処理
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
				image.transform.localPosition = currentPositon;
			}
		}
	}
}
