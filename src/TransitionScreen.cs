using System;
using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// 遷移画面
	/// </summary>
	public class TransitionScreen : SingletonMonoBehaviour<TransitionScreen>
	{
		/// <summary>
		/// 継続時間デフォルト
		/// </summary>
		[SerializeField]
		private float defaultDuration = 1.0f;

		/// <summary>
		/// トランジションの種類
		/// </summary> 
		public enum TransitionType
        {
			Fade,
			Slide,
			EyeCatch
		}

		/// <summary>
		/// 遷移種別
		/// </summary>
		public TransitionType transitionType = TransitionType.Fade;

		/// <summary>
		/// 戻ってきた時に終了報告するコールバック関数 
		/// </summary>
		private Action fadeInFinishedCallback = null;

		/// <summary>
		/// 出るときに終了報告するコールバック関数
		/// </summary>
		private Action fadeOutFinishedCallback = null;

		/// <summary>
		/// フェード処理
		/// </summary>
		private TransitionFade Fade { get; set; }

		/// <summary>
		/// スライド処理
		/// </summary>
		private TransitionSlide Slide { get; set; }

		/// <summary>
		/// アイキャッチ処理
		/// </summary>
		private TransitionEyeCatch EyeCatch { get; set; }

		/// <summary>
		/// 選択したトランジションの種類を一度使った後使用する選択肢に戻す
		/// </summary>
		private TransitionType transitionTypeOld;

		/// <summary>
		/// 選択したトランジションの種類を一度使った後使用する選択肢に戻すリクエスト
		/// </summary>
		private bool isRequestTransitionType = false;

		/// <summary>
		/// 次の遷移先で描画されるスクリーンのフェード処理のトランジションの種類を登録する
		/// 使われるのはフェードインのみで
		/// フェードアウトされる際は一度リセットされてからの使用になる
		/// </summary>
		/// <param name="type">選択するトランジションの種類</param>
		public void SetTransitionTypeOnes(TransitionType type)
		{
			transitionType = type;
			isRequestTransitionType = true;
		}

		/// <summary>
		/// 現在の処理が終了したかどうか？
		/// </summary>
		public bool finished
		{
			get
			{
				switch (transitionType)
				{
					case TransitionType.EyeCatch:
						return EyeCatch.finished;

					case TransitionType.Slide:
					// 現時点ではスライドの実装の予定が無いのでフェードで対応

					default:
						return Fade.finished;
				}
			}
		}

		/// <summary>
		/// フェードイン開始
		/// </summary>
		/// <param name="duration">継続時間</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		public void StartFadeIn(float duration = 0, Action finishedCallback = null)
		{
			TransitionBase transition = Fade;
			switch (transitionType)
			{
				case TransitionType.EyeCatch:
					transition = EyeCatch;
					break;
			}
			fadeInFinishedCallback = finishedCallback;
			transition.StartIn(((duration != 0) ? duration : defaultDuration), OnFadeInFinishedCallback);
		}

		/// <summary>
		/// アウト開始
		/// </summary>
		/// <param name="duration">継続時間</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		public void StartFadeOut(float duration = 0, Action finishedCallback = null)
		{
			TransitionBase transition = Fade;
			switch (transitionType)
			{
				case TransitionType.EyeCatch:
					transition = EyeCatch;
					break;
			}
			fadeOutFinishedCallback = finishedCallback;
			transition.StartOut(((duration != 0) ? duration : defaultDuration), OnFadeOutFinishedCallback);
		}

		/// <summary>
		/// フェードインの終了
		/// </summary>
		private void OnFadeInFinishedCallback()
		{
			if (fadeInFinishedCallback != null)
			{
				fadeInFinishedCallback();
			}

			// ReSharper disable once InvertIf
			if (isRequestTransitionType)
			{
				transitionType = transitionTypeOld;
				isRequestTransitionType = false;
			}
		}

		/// <summary>
		/// フェードアウトの終了
		/// </summary>
		private void OnFadeOutFinishedCallback()
		{
			if (fadeOutFinishedCallback != null)
			{
				fadeOutFinishedCallback();
			}
		}

		/// <summary>
		/// ローディングアニメーションの開始
		/// </summary>
		public void StartLoadingAnimation()
		{
		}

		/// <summary>
		/// ローディングアニメーションの停止
		/// </summary>
		public void StopLoadingAnimation()
		{
		}

		/// <summary>
		/// ローディング進捗更新
		/// </summary>
		/// <param name="progress">進捗(0.0f-1.0f)</param>
		public void UpdateProgress(float progress)
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Start()
		{
			Fade = GetComponent<TransitionFade>();
			EyeCatch = GetComponent<TransitionEyeCatch>();
			// ReSharper disable once PossibleNullReferenceException
			transitionTypeOld = transitionType;
		}
	}
}
