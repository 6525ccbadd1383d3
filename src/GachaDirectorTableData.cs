/*
 * Asset of rows that each pair a SceneList value with a probability weight. CalcDenominator adds
 * every weight, so 0.2, 0.3 and 0.5 give 1.0, and an empty table gives 0.
 */
using UnityEngine;

namespace LORBEVIA
{
	[CreateAssetMenu(menuName = "LORBEVIA/ObjectData/GachaDirectorTableData")]
	public class GachaDirectorTableData : ScriptableObject
	{
		[System.Serializable]
		public class Table
		{
			public float probability;
			public SceneList scene;
		}

		/// <summary>
		/// テーブル
		/// </summary>
		public Table[] table;

		/// <summary>
		/// 分母の計算
		/// </summary>
		public float CalcDenominator()
		{
			var sum = 0f;
			foreach(var chunk in table)
			{
				sum += chunk.probability;
			}

			return sum;
		}
	}
}
