/*
 * Asset record for an enemy line: the stage and area it belongs to, the trigger that plays it, its
 * text and voice file names, and how long it stays on screen.
 */
namespace LORBEVIA
{
	using UnityEngine;
	
	[CreateAssetMenu (menuName = "LORBEVIA/Data/EnemySerifData")]
	public class EnemySerifData : ImportableObjectBase{
		// ステージシリーズNo
		public int stageNo;
		// エリアNO
		public int areaNo;
		// Re:Air判定
		public bool isReAir;
		// セリフ再生タイミング
		public enum TriggerType {
			/// <summary>
			/// Only the first value is set explicitly; the rest count up from it, so OnDead is 5.
			/// </summary>
			OnAppearance = 0
			, OnDamage_30
			, OnDamage_50
			, OnDamage_70
			, OnDamage_85
			, OnDead
			, OnTuttorialEvent_1
			, OnTuttorialEvent_2
		}
		public TriggerType trigger;
		// セリフ文字列
		public string[] serif;
        // ボイスファイル名
        public string[] voices;
        // セリフを見る秒数
        public float viewTime;
	}
}
