/*
 * Asset table where each row names animator states and voices for a front side and a back side.
 */
using UnityEngine;

namespace LORBEVIA
{
	[CreateAssetMenu(menuName = "LORBEVIA/ObjectData/TransitionEyeCatchTableData")]
	public class TransitionEyeCatchTableData : ScriptableObject
	{
		[System.Serializable]
		public class Table
		{
			public string frontAnimStateName;
			public string backAnimStateName;
			public string frontVoiceName;
			public string backVoiceName;
		}

		/// <summary>
		/// テーブル
		/// </summary>
		public Table[] table;
	}
}
