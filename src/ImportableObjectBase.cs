/*
 * Base asset type whose importName is the key used by ImportableObjectDictionary.
 */
using UnityEngine;

namespace LORBEVIA
{
	// インポート可能
	// オブジェクトのベース
	public class ImportableObjectBase : ScriptableObject
	{
		public string importName;
	}
}
