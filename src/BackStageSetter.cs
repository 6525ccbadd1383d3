/*
 * Records where the stage-select screen should open after a battle: the default area, or the area
 * and face of the stage that was just fought.
 */
using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// バトル終了でステージセレクトに戻ったときに表示を設定する処理
	/// </summary>
	public class BackStageSetter : MonoBehaviour
	{
		/// <summary>
		/// デフォルトに遷移
		/// </summary>
		public void SetBackStageDefault ()
		{
			StageSelectManager.SetDefaultArea( 0, true );
		}
		
		/// <summary>
		/// 現在のステージに遷移
		/// </summary>
		public void SetCurrentStage ()
		{
			if ( SingletonMonoBehaviour<BattleStageHolder>.IsNullInstance )
			{
				return;
			}
			
			StageData current = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
			// The face flag is the inverse of isReAir, so a re-sortie stage reopens the back face.
			StageSelectManager.SetDefaultArea( current.areaNo, ! current.isReAir );
		}
	}
}
