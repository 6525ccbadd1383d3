/*
 * Holds, as an editor-created asset, a table of rows that each pair an in and an out animation
 * prefab with animator state names and BGM names. Every string defaults to empty, not null.
 */
using UnityEngine;

namespace LORBEVIA
{
	[CreateAssetMenu(menuName = "LORBEVIA/ObjectData/AdEyeCatchTableData")]
	public class AdEyeCatchTableData : ScriptableObject
	{
		[System.Serializable]
		public class Table
		{
			public GameObject inAnimPrefab;
			public GameObject outAnimPrefab;
			public string inAnimStateName = string.Empty;
			public string inBGMName = string.Empty;
			public string outAnimStateName = string.Empty;
			public string outBGMName = string.Empty;
		}

		/// <summary>
		/// テーブル
		/// </summary>
		public Table[] table;
	}
}
