/*
 * Tracks the fever gauge points from 0 to 200 and runs fever time. SetPoint clamps the points and
 * updates the gauge only outside fever and its cut-in. StartFeverTime zeroes the points and starts
 * an Employee cut-in. When the cut-in finishes, DoFeverTime puts the manager back in Battle,
 * starts the fever view, tap view and fever BGM, and sets the timer. Update then drains the gauge
 * in proportion to the remaining time. FinishFeverTime restores the stage BGM and the gauge,
 * including points gained meanwhile, and calls the stored finish callback once.
 */
using System;
using UnityEngine;

namespace LORBEVIA
{
    public class FeverPointCondition : MonoBehaviour
    {
        private static readonly int PointMax = 200;

        [SerializeField]
        private BattleManager battleManager = null;

        [SerializeField]
        private SkillGaugeUI gauge = null;

        [SerializeField]
        private FeverTimeView feverView = null;

        [SerializeField]
        private GameObject tapView = null;

        [SerializeField]
        private CutinCreator cutinCreator = null;

        [SerializeField]
        private float feverTime = 15f;

        [SerializeField]
        private string bgmName = string.Empty;

        private int currentPoint = 0;
        private bool isFeverTime = false;
        /// <summary>
        /// True from StartFeverTime until the cut-in finishes; it blocks re-entry and gauge
        /// redraws.
        /// </summary>
        private bool isOnPreparation = false;

        // タイム発動に使う (演出なしで強制的に終了するとき用)
        private float timer;

        private Action onFeverFinish;

        public int CurrentPoint { get { return currentPoint; } }
        public bool IsFeverTime { get { return isFeverTime; } }

        public void Initialize()
        {
            SetPoint(0);
            isFeverTime = false;
            isOnPreparation = false;
            timer = 0f;

            feverView.gameObject.SetActive(false);
        }

        public void StartFeverTime(Action startEvent = null, Action finishEvent = null)
        {
            // カットイン中ならなにもしない
            if (isOnPreparation) { return; }

            // 発動時点でポイントを0にしておく
            currentPoint = 0;

            isOnPreparation = true;

            // DoFeverTime detaches itself on its first call, so this subscription fires once.
            cutinCreator.OnFinished += DoFeverTime;
            if (startEvent != null)
            {
                startEvent();
            }

            if (finishEvent != null)
            {
                // A null finishEvent leaves any earlier stored callback in place.
                onFeverFinish = finishEvent;
            }
            cutinCreator.StartCutin(CharacterUnitData.UnitType.Employee);
        }

        private void DoFeverTime()
        {
            cutinCreator.OnFinished -= DoFeverTime;

            // Back in Battle, Update below, which runs only in that condition, starts draining the
            // timer.
            battleManager.SetCondition(BattleManager.Condition.Battle, false);

            timer = feverTime;

            feverView.StartFever();
            tapView.SetActive(true);
            isFeverTime = true;
            isOnPreparation = false;

            SingletonMonoBehaviour<BGMPlayer>.Instance.Play(bgmName, 0f, 0.4f, 0f, true);
        }

        public void SetPoint(int point)
        {
            // Example: at 190, adding 30 gives 200.
            currentPoint = Mathf.Clamp(point, 0, PointMax);

            if (!isOnPreparation && !isFeverTime)
            {
                gauge.UpdateGauge(PointMax, currentPoint);
            }
        }

        public void SetPointMax()
        {
            SetPoint(PointMax);
        }

        public void AddPoint(int point)
        {
            SetPoint(currentPoint + point);
        }

        private void Update()
        {
            if (!isFeverTime) { return; }
            // The timer stands still while the condition is not Battle.
            if (battleManager.CurrentCondition != BattleManager.Condition.Battle) { return; }

            timer -= Time.deltaTime;

            // Example: with feverTime 15 and timer 6, the gauge shows 200 × 0.4 = 80. The clamp
            // keeps the last frame's negative timer from going below zero.
            float point = PointMax * (timer / feverTime);
            point = Mathf.Clamp(point, 0f, PointMax);

            gauge.UpdateGauge(PointMax, point);

            if (timer <= 0f)
            {
                FinishFeverTime();
            }
        }

        private void FinishFeverTime()
        {
            feverView.FinishFever();
            tapView.SetActive(false);
            isFeverTime = false;

            StageData stageInfo = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play(BattleManager.GetBattleBgmName(stageInfo), 0.5f, 0.5f, 0f, true);

            // Redraws the points stored during fever, which SetPoint did not show then.
            gauge.UpdateGauge(PointMax, currentPoint);

            if (onFeverFinish != null)
            {
                onFeverFinish();
                // Cleared so the callback runs only once.
                onFeverFinish = null;
            }
        }
    }
}
