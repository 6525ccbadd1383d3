/*
 * Serializable record of a single lot: unit ID, rarity and a new flag, all set together by the
 * constructor.
 */
namespace LORBEVIA
{
    using UnityEngine;

    [System.Serializable]
    public class GachaLotData
    {
        public int rarity;
        public bool isNew;
        public string unitID = string.Empty;

        public GachaLotData(string unitID, int rarity, bool isNew)
        {
            this.unitID = unitID;
            this.rarity = rarity;
            this.isNew = isNew;
        }
    }
}
