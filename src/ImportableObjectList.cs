/*
 * Serializable list of importable assets. MakeDictionary builds a new lookup on each call and
 * skips null slots, so later duplicates by importName win.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
	public class ImportableObjectList<T> : ImportableObjectListBase where T : ImportableObjectBase
	{
		public List<T> list = new List<T>();

		public ImportableObjectDictionary<T> MakeDictionary()
		{
			ImportableObjectDictionary<T> dictionary = new ImportableObjectDictionary<T>();

			foreach(T obj in list)
			{
				if(obj == null)
					continue;

				dictionary.Add(obj);
			}

			return dictionary;
		}
	}
}
