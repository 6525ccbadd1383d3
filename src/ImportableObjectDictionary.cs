/*
 * Maps importName to asset. Add ignores null assets and empty names, and a later asset with the
 * same name replaces an earlier one. Find returns null when the name is absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
	// インポート可能
	// オブジェクトのディクショナリ
	public class ImportableObjectDictionary<T> where T : ImportableObjectBase
	{
		readonly Dictionary<string, T> dictionary = new Dictionary<string, T>();

		public void Add(T importableObject)
		{
			if(importableObject == null)
				return;

			if(string.IsNullOrEmpty(importableObject.importName))
				return;

			dictionary[importableObject.importName] = importableObject;
		}

		public T Find(string importName)
		{
			T obj = null;
			dictionary.TryGetValue(importName, out obj);
			return obj;
		}
	}
}
