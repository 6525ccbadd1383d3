/*
 * Plain record of one gacha result for a unit, holding counts, a refund ID and amount, and a new
 * flag. The constructor copies each camelCase argument into its snake_case or same-named field.
 */
namespace LORBEVIA
{
    public class GachaResultData
    {
        public string unitID;
        public int rarity;
        public int count;
        public int get_count;
        public int over_count;
        public string refunds_id = string.Empty;
        public int refunds;
        public bool isNew;

        public GachaResultData(string unitID, int rarity, int count, int getCount, int overCount, string refundsID, int refundsCount, bool isNew)
        {
            this.unitID = unitID;
            this.rarity = rarity;
            this.count = count;
            get_count = getCount;
            over_count = overCount;
            refunds_id = refundsID;
            refunds = refundsCount;
            this.isNew = isNew;
        }
    }
}
