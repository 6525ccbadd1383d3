// The host's part of the battle result scenes ("BattleResultWin", "BattleResultLose"), added over the battle: the
// result processor with its server connection, the reward list, the jingle and auto-tap timer, and where finishing
// leads (the stage select, or the scene bound to the stage). The result's animation calls SetReward at its end, which
// shows the reward list with its tap Button; the tap (or the timer's auto-tap) sends the result. On the lose scene the
// sent result shows the retry, continue and give-up buttons.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class ResultScenes
    {
        public const string RewardHeader = "BattleResultRewardMsg";

        public static void Install()
        {
            Scenes.Added(BattleScenes.WinResult, () => Result(true));
            Scenes.Added(BattleScenes.LoseResult, () => Result(false));
        }

        public static ResultViewProcessor Result(bool win)
        {
            return Inspector.Create<ResultViewProcessor>("ResultView", null, r =>
            {
                GameObject go = r.gameObject;
                go.AddComponent<Animator>().runtimeAnimatorController = Inspector.Controller("Result", ("Result", 1f, null, false, new[] { (1f, "SetReward") }));
                go.AddComponent<ServerConnectionHandler>();
                go.AddComponent<SimpleSceneLoader>();
                var window = Inspector.Create<ItemScrollWindow>("RewardWindow", r.transform, w => w.Set("titleText", Inspector.Create<Text>("Title", w.transform))
                    .Set("contentsParent", Inspector.Create<RectTransform>("Contents", w.transform)).Set("iconList", Scenes.ItemIcons()));
                window.gameObject.SetActive(false);
                var rewards = go.AddComponent<BattleRewardSetter>().Set("itemWindw", window).Set("headerID", RewardHeader)
                    .Set("headerPrefab", Inspector.Prefab<Image>("RewardHeader").gameObject)
                    .Set("itemPrefab", Inspector.Prefab<Image>("RewardItem", i => Inspector.Create<Text>("Text", i.transform)).gameObject)
                    .Set("headerData", Array.ConvertAll((RewardData.RewardType[])Enum.GetValues(typeof(RewardData.RewardType)), t =>
                        new BattleRewardSetter.HeaderData { rewardType = t, headerSprite = Resources.Load<Sprite>("Sprites/Result/" + t) }));
                go.AddComponent<BackStageSetter>();
                var sequencer = go.AddComponent<BattleResultSequencer>().Set("resultProc", r).Set("normalScene", Inspector.SceneList(BattleScenes.StageSelect))
                    .Set("bindScenes", new[] { new BattleResultSequencer.BindScene { stage = BattleScenes.Stage(BattleScenes.AreaCount, BattleScenes.StagesPerArea), scene = Inspector.SceneList(DownloadScenes.Ending) } });
                var timer = go.AddComponent<EventTimer>();
                timer.OnTimerFinished.AddListener(r.StartSendResult);
                // The tap over the listed rewards sends the result once, in the auto-tap's place.
                var tap = Scenes.Button("Tap", window.transform, timer.StopTimer, r.StartSendResult);
                tap.onClick.AddListener(() => tap.gameObject.SetActive(false));
                go.AddComponent<BattleResultManager>().Set("eventTimer", timer).Set("soundPlayer", go.AddComponent<SimpleSoundPlayer>().Set("fileName", win ? "jingle_win" : "jingle_lose"));

                var onSent = new UnityEvent();
                if (win)
                {
                    onSent.AddListener(sequencer.OnBattleFinish);
                }
                else
                {
                    var menu = Inspector.Create<RectTransform>("Menu", r.transform).gameObject;
                    menu.SetActive(false);
                    onSent.AddListener(() => menu.SetActive(true));
                    Scenes.Button("Retry", menu.transform, r.RetryOrder);
                    Scenes.Button("Continue", menu.transform, r.CreateContinueDialog);
                    Scenes.Button("GiveUp", menu.transform, r.SetFinishBattle, sequencer.OnBattleFinish);
                }
                r.Set("rewardSetter", rewards).Set("OnResultSendFinish", onSent).Set("sceneLoaderObject", go);
            });
        }
    }
}
