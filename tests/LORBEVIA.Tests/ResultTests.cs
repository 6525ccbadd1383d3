using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.Tests.BattleTests;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class ResultTests
    {
        private static int Item(string id)
        {
            var item = Save.serverDataItems.Find(i => i.item_id == id);
            return item == null ? 0 : item.count;
        }

        private static string[] ListedRewards(ResultViewProcessor result)
        {
            return ((ItemScrollWindow)result.GetComponent<BattleRewardSetter>().Get("itemWindw")).GetComponentsInChildren<Text>().Skip(1).Select(t => t.text).ToArray();
        }

        /// <summary>The result scene once the battle has ended and the result's animation has listed the rewards.</summary>
        private static ResultViewProcessor Result(string scene)
        {
            Assert.True(Play(() => Loaded(scene)));
            HostPlayer.Step();
            var result = Find<ResultViewProcessor>();
            result.SetReward();
            return result;
        }

        [Fact]
        public void Won_result_lists_the_rewards_sends_them_opens_the_next_stage_and_returns_to_the_stage_select()
        {
            Fight(1, "Unit00001", "Unit00002", "Unit00003");
            int gold = Item("ITEM_GOLD"), resume = Item("ITEM_RESUME");
            var result = Result(BattleScenes.WinResult);
            int paid = Tickets.TemporaryPaidTicketCount, normal = Tickets.TemporaryNormalTicketsCount;
            Assert.True(result.IsFirstClear);
            Assert.Equal(new[] { "ITEM_GOLD × 30", "ITEM_RESUME × 3", "ITEM_RESUME × 1", "ITEM_GOLD × " + paid, "ITEM_RESUME × " + normal }, ListedRewards(result));

            Assert.True(HostPlayer.RunUntil(() => Active(BattleScenes.StageSelect), 3600));    // the auto-tap sends the result
            Assert.Equal(gold + 30 + paid, Item("ITEM_GOLD"));
            Assert.Equal(resume + 3 + 1 + normal, Item("ITEM_RESUME"));
            Assert.Equal(Item("ITEM_GOLD"), OnServer(p => p.GetItemCount("ITEM_GOLD")));
            Assert.Equal(new[] { StageStatus.FrontCleared, StageStatus.Open, StageStatus.Locked },
                Enumerable.Range(1, 3).Select(s => (StageStatus)Save.serverDataStages.Find(d => d.area_id == 1 && d.stage_id == s).status));
            Assert.False(BattleConditionHolder.Instance.IsOnBattle);
            Assert.False(Save.battleSaveData.isOnBattle);
            var panels = Object.FindObjectsOfType<StageSelectPanel>().OrderBy(p => p.FrontStageData.stageNo).ToArray();
            Assert.All(panels, p => Assert.Equal(1, p.FrontStageData.areaNo));    // the stage select opens on the battle's area
            Assert.Equal(new[] { true, true, false }, panels.Select(p => p.GetComponent<Button>().interactable));
            Assert.Empty(HostPlayer.Exceptions);
        }
    }
}
