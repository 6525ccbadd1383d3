/*
 * ScriptableObject that holds revision and date strings and is loaded from Resources by name;
 * assetPath is where the asset must sit for that load to find it.
 */
using UnityEngine;

namespace LORBEVIA
{
    /// <summary>ビルド情報</summary>
    public class BuildInformation : ScriptableObject
    {
        public string revision;
        public string date;

        /// <summary>リソースパス</summary>
        public readonly static string resourcePath = "BuildInformation";
        
        /// <summary>アセットパス</summary>
        public readonly static string assetPath = "Assets/LORBEVIA/Resources/"
                                                 + resourcePath + ".asset";
        
        /// <summary>ロード</summary>
        public static BuildInformation Load()
        {
            // Returns null when no asset named BuildInformation exists in a Resources folder.
            return Resources.Load<BuildInformation>(resourcePath);
        }
    }
}
