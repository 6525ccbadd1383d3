/*
 * Import asset describing a stage: name, area and stage numbers, enemies, hp, banner sprite and
 * BGM name. BackGroundPath prefixes backGroundPrefabName with "Prefabs/BG/", so "Forest" gives
 * "Prefabs/BG/Forest", and an empty name gives just the folder.
 */
using UnityEngine;

namespace LORBEVIA
{
    [CreateAssetMenu(menuName = "LORBEVIA/Data/StageData")]
    public class StageData : ImportableObjectBase
    {
        public string stageName;
        public string backGroundPrefabName = string.Empty;
        public int areaNo;
        public int stageNo;
        public bool isReAir = false;
        public CharacterUnitData[] enemyData;
        public int hp;
        public Sprite stageBanner;
        public string bgm;

        private static readonly string BackGroundDir = "Prefabs/BG/";

        public string BackGroundPath
        {
            get { return BackGroundDir + backGroundPrefabName; }
        }

    }
}
