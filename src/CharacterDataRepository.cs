/*
 * Gives one access point to character data: unit data is looked up by ID, and position data is
 * converted from a rarity value, each from a serialized data list.
 */
using UnityEngine;

namespace LORBEVIA
{
    //ゲーム内で使う、キャラクターパラメータをまとめて取得できる
    public class CharacterDataRepository : SingletonMonoBehaviour<CharacterDataRepository>
    {
        [SerializeField]
        private BambooUnitDataList unitList;
        [SerializeField]
        private CharacterPositionDataList positionList;

        public BambooUnitData GetCharacterData(string id)
        {
            return unitList.GetUnitData(id);
        }

        public CharacterPositionData RarityToPosition(int rarity)
        {
            return positionList.ConvertToPositionData(rarity);
        }
    }
}
