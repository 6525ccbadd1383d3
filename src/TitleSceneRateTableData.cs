/*
 * Asset table of SceneList values, each with a float ratio. Nothing in this type checks or
 * normalizes the ratios.
 */
using UnityEngine;

namespace LORBEVIA
{
    // タイトルのシーンレートテーブルデータ（オブジェクト化）
    [CreateAssetMenu(menuName = "LORBEVIA/ObjectData/TitleSceneRateTableData")]
    public class TitleSceneRateTableData : ScriptableObject
    {
        [System.Serializable]
        public class Table
        {
            public SceneList scene;
            public float ratio;
        }
        // テーブル
        public Table[] table;
    }
}
