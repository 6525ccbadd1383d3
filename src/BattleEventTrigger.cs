/*
 * Plays stage-specific dialogue for a battle trigger. OnTrigger looks up the entry for the current
 * area, stage and re-air flag, then runs SendSerif as a coroutine. That coroutine holds or keeps
 * the battle running, shows each line in the text frame, plays voices for tagged lines, and
 * finally restores the Battle condition and calls the callback. isOnEvent is true while the
 * coroutine runs, and other battle code reads it through IsOnEvent. Only one sequence runs at a
 * time, because a new trigger stops the previous coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    public class BattleEventTrigger : MonoBehaviour
    {
        public static readonly string VoiceLabel = "BattleSerifVoice";
        /// <summary>
        /// A line that starts with one of these prefixes is treated as voiced.
        /// </summary>
        private static readonly string[] VoiceTag = new string[]
        {
            "教官「",
            "[Popuko]",
            "[Pipimi]",

        };

        [SerializeField]
        private BattleManager battleManager;

        [SerializeField]
        private GameObject backPanel;

        [SerializeField]
        private TextFlame textFlame;

        [SerializeField]
        private EnemySerifDataList serifDataList;

        [Header("セリフ表示間隔")]
        [SerializeField]
        private float viewInterval = 0.5f;

        private IEnumerator coroutine;

        private bool isOnEvent = false;

        public bool IsOnEvent { get { return isOnEvent; } }

        /// <summary>
        /// Returns true only when a sequence was started. During fever time every trigger except
        /// appearance and death is ignored and returns false.
        /// </summary>
        public bool OnTrigger(EnemySerifData.TriggerType trigger, Action onFinished = null, bool isContinueBattle = false)
        {
            if (battleManager.IsFeverTime)
            {
                if (trigger != EnemySerifData.TriggerType.OnAppearance
                    && trigger != EnemySerifData.TriggerType.OnDead)
                {
                    return false;
                }
            }

            var currentStage = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
            int areaNo = currentStage.areaNo;
            int stageNo = currentStage.stageNo;
            bool isReAir = currentStage.isReAir;
            var data = FindData(areaNo, stageNo, isReAir, trigger);

            if (data == null) { return false; }

            // Stopping the old coroutine first prevents two sequences from driving the text frame
            // and the battle condition at the same time.
            StopCoroutine();
            coroutine = SendSerif(data, onFinished, isContinueBattle);
            StartCoroutine(coroutine);
            return true;
        }

        private EnemySerifData FindData(int areaNo, int stageNo, bool isReAir, EnemySerifData.TriggerType trigger)
        {
            // Returns the first entry that matches all four keys, so any later duplicates are
            // never reached.
            foreach (var data in serifDataList.list)
            {
                if (data.areaNo != areaNo) { continue; }
                if (data.stageNo != stageNo) { continue; }
                if (data.isReAir != isReAir) { continue; }
                if (data.trigger != trigger) { continue; }

                return data;
            }

            Utility.DebugLogWarning("Not found SerfData. No: " + areaNo + " - " + stageNo);
            return null;
        }

        private IEnumerator SendSerif(EnemySerifData data, Action callback, bool isContinueBattle)
        {
            isOnEvent = true;

            var sePlayer = SingletonMonoBehaviour<SEPlayer>.Instance;
            sePlayer.Stop(VoiceLabel);

            // 背景パネルセット
            if (!isContinueBattle)
                backPanel.SetActive(true);

            // 戦闘を止める
            battleManager.SetCondition(isContinueBattle ? BattleManager.Condition.Battle : BattleManager.Condition.Wait, isJudgeCondition: false);

            // Each line stays on screen for the interval plus the entry's display time; for
            // example, 0.5 + 2.0 gives 2.5 seconds.
            float wait = viewInterval + data.viewTime;

            // voiceIdx counts only voiced lines, so for lines that are voiced, plain and voiced,
            // the clips used are voices[0] and then voices[1].
            int voiceIdx = 0;

            foreach (var serif in data.serif)
            {
                if (IsPlayVoice(serif))
                {
                    // 前の声が聞こえなくなるまで待つ
                    while (sePlayer.IsPlaying(VoiceLabel)) { yield return null; }

                    PlayVoice(data, voiceIdx);
                    voiceIdx++;
                }

                textFlame.SetText(serif, data.viewTime, TextAnchor.MiddleLeft);

                // 背景戦闘時は 0秒表示の場合、即時に進める
                if (isContinueBattle && data.viewTime <= 0)
                {
                    continue;
                }

                yield return new WaitForSeconds(wait);
            }

            // 待機中に次の台詞が流れた場合は
            // 今流れている台詞を聞き終わるまで表示を終わられないようにする
            while (sePlayer.IsPlaying(VoiceLabel)) { yield return null; }

            // 背景パネルリセット
            backPanel.SetActive(false);
            // The condition is set back to Battle even when the sequence started with
            // isContinueBattle, and this time judging is enabled.
            battleManager.SetCondition(BattleManager.Condition.Battle, isJudgeCondition: true);

            if (callback != null)
                callback.Invoke();

            // The flag is cleared only here, after the callback, so anything the callback checks
            // still sees the event as running.
            isOnEvent = false;
        }

        /// <summary>
        /// Stops only the coroutine that OnTrigger started, using MonoBehaviour's IEnumerator
        /// overload; if none was started it does nothing.
        /// </summary>
        private void StopCoroutine()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        private bool IsPlayVoice(string serif)
        {
            foreach (var tag in VoiceTag)
            {
                if (serif.StartsWith(tag)) { return true; }
            }

            return false;
        }

        private void PlayVoice(EnemySerifData data, int idx)
        {
            // A missing voice array, an index past the end of the clip list, or no SEPlayer
            // instance skips the voice silently while the text still shows.
            if (data.voices == null) { return; }
            if (idx >= data.voices.Length) { return; }
            if (SingletonMonoBehaviour<SEPlayer>.IsNullInstance) { return; }

            var clipName = data.voices[idx];

            var sePlayer = SingletonMonoBehaviour<SEPlayer>.Instance;
            sePlayer.Stop(VoiceLabel);
            sePlayer.PlayVoice(clipName, VoiceLabel);
        }

        public void StopVoice()
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.Stop(VoiceLabel);
        }

        private void OnDestroy()
        {
            StopCoroutine();
        }

        public void CloseTextFrame()
        {
            textFlame.Invisible();
        }
    }
}
