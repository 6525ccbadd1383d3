using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	/// <summary>
	/// アイキャッチトランジション処理
	/// </summary>
	public class TransitionEyeCatch : TransitionBase
	{
		/// <summary>
		/// アニメーションプレハブ
		/// </summary>
		[SerializeField]
		private GameObject animPrefab;

		/// <summary>
		/// アイキャッチデータの参照
		/// </summary>
		[SerializeField]
		private TransitionEyeCatchTableData transitionEyeCatchTableData;

		/// <summary>
		/// アニメーションオブジェクトをインスタンス化する際の親
		/// </summary>
		[SerializeField]
		private Transform targetParent;

		/// <summary>
		/// アニメーションオブジェクトのインスタンス
		/// </summary>
		private GameObject animObj;

		/// <summary>
		/// アニメーター参照
		/// </summary>
		private Animator anim;

		/// <summary>
		/// 現在再生中のアイキャッチアニメのインデックス
		/// </summary>
		private int animIdx;

		/// <summary>
		/// ボイスの停止用ラベル
		/// </summary>
		[SerializeField]
		private string voiceLabel = "EyeCatchVoice";

		/// <summary>
		/// インアニメーション開始
		/// </summary>
		/// <param name="duration">時間 アイキャッチには関係ない</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		public override void StartIn(float duration = 0, Action finishedCallback = null)
		{
			StartInternal(Mode.In, duration, finishedCallback);
		}

		/// <summary>
		/// アウトアニメーション開始
		/// </summary>
		/// <param name="duration">時間 アイキャッチには関係ない</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		public override void StartOut(float duration = 0, Action finishedCallback = null)
		{
			StartInternal(Mode.Out, duration, finishedCallback);
		}

		/// <summary>
		/// 処理開始
		/// </summary>
		/// <param name="targetMode">対象のモード</param>
		/// <param name="duration">時間アイキャッチには関係ない</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		private void StartInternal(Mode targetMode, float duration, Action finishedCallback)
		{
			finished = false;
			this.mode = targetMode;

			// インアニメーションならアイキャッチを非アクティブ化して初期化
			if (this.mode == Mode.In)
			{
				if (animObj)
				{
					animObj.SetActive (false);
					animObj.GetComponent<EyeCatchInitializer> ().Initialize ();
				}

				finished = true;

				// コールバック時は即時コールバックするのみ
				if (finishedCallback != null)
				{
					finishedCallback();
				}
			}
			else
			{
				animIdx = UnityEngine.Random.Range(0, transitionEyeCatchTableData.table.Length);
				StartCoroutine(Internal(finishedCallback));
			}
		}

		/// <summary>
		/// トランジション処理
		/// </summary>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		/// <returns>コルーチン用列挙値</returns>
		public virtual IEnumerator Internal(Action finishedCallback)
		{
			animObj.SetActive(true);

			// BGMを停止
			SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(0.0f);

			// 表か裏かでアニメーションとボイスを変更
			if (SingletonMonoBehaviour<BattleStageHolder>.Instance.IsFrontStage())
			{
				anim.Play(transitionEyeCatchTableData.table[animIdx].frontAnimStateName);
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayVoice(transitionEyeCatchTableData.table[animIdx].frontVoiceName, voiceLabel);
			}
			else
			{
				anim.Play(transitionEyeCatchTableData.table[animIdx].backAnimStateName);
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayVoice(transitionEyeCatchTableData.table[animIdx].backVoiceName, voiceLabel);
			}

			yield return null;

			// 終了確認
			while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f || SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying(voiceLabel))
			{
				yield return null;
			}

			finished = true;

			// コールバック時は即時コールバック
			if (finishedCallback != null)
			{
				finishedCallback();
			}

			animObj.GetComponent<EyeCatchInitializer> ().Initialize ();
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override void Start()
		{
			// プレハブがあればインスタンスを作成
			if (animPrefab != null)
			{
				animObj			= Instantiate(animPrefab);
				animObj.transform.SetParent(targetParent);
				animObj.transform.localPosition = Vector3.zero;
				animObj.transform.localScale = Vector3.one;

				anim			= animObj.GetComponent<Animator>();

				animObj.SetActive (false);
			}
		}
	}
}
