/*
 * Pushes one of two serialized stages, chosen by isFrontStage, into the BattleStageHolder
 * singleton. This happens at Start and again whenever values change in the inspector.
 */
namespace LORBEVIA
{
	using UnityEngine;

	/// <summary>
	/// デバッグ用のバトルステージを、バトルシーンに設定するためのスクリプト
	/// </summary>
	public class DebugBattleStageSetter : MonoBehaviour
	{
		// 設定するフロント面のステージデータ
		[SerializeField]
		private StageData frontStageData;

		// 設定するバック面のステージデータ
		[SerializeField]
		private StageData backStageData;

		// フロント面のステージを設定している場合はtrue
		[SerializeField]
		private bool isFrontStage = true; 

		// Use this for initialization
		void Start()
		{
			SetStage();
		}

		// インスペクタで値が変更された時に呼び出されている
		void OnValidate()
		{
			// Runs in the editor when inspector values change, so switching the flag or the stages
			// reaches the holder right away.
			SetStage();
		}

		/// <summary>
		/// シングルトンに、ステージ設定を通知する
		/// </summary>
		private void SetStage()
		{
			// Skips the push when the holder is reported missing.
			if (SingletonMonoBehaviour<BattleStageHolder>.IsNullInstance)
			{
				return;
			}

			StageData stageData = isFrontStage ? frontStageData : backStageData;
			SingletonMonoBehaviour<BattleStageHolder>.Instance.SetStage(stageData);
		}
	}
}
