/*
 * Base asset holding an Excel path for import. ImportExcelPath falls back to the asset's own name
 * when the serialized path is null or empty.
 */
using UnityEngine;

namespace LORBEVIA
{
	// インポート可能
	// オブジェクトのリストのベース
	public class ImportableObjectListBase : ScriptableObject
	{
		[SerializeField]
		string importExcelPath;

		// エクセルパスの仮想プロパティ
		// インスペクタで設定されていない場合は自身のファイル名が返却される
		public string ImportExcelPath
		{
			get
			{
				if(!string.IsNullOrEmpty(importExcelPath))
					return importExcelPath;

				return name;
			}
		}
	}
}
