using System;
using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// 画面トランジション処理
	/// </summary>
	public class TransitionBase : MonoBehaviour
	{
		/// <summary>
		/// 終了したか？
		/// </summary>
		public bool finished { get; protected set; }

		/// <summary>
		/// モード
		/// </summary>
		public enum Mode
		{
			In,
			Out
		}

		/// <summary>
		/// モード
		/// </summary>
		public Mode mode { get; protected set; }

		/// <summary>
		/// インアニメーション開始
		/// </summary>
		/// <param name="duration">時間</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		public virtual void StartIn(float duration = 0, Action finishedCallback = null) {}

		/// <summary>
		/// アウトアニメーション開始
		/// </summary>
		/// <param name="duration">時間</param>
		/// <param name="finishedCallback">終了時のコールバック関数</param>
		public virtual void StartOut(float duration = 0, Action finishedCallback = null) {}


		/// <summary>
		/// 毎回はじめにリセット
		/// </summary>
		protected virtual void Start()
		{
			finished = true;
		}
	}
}
