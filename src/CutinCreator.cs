/*
 * Plays character cut-in animations during battle and pauses all units while any cut-in runs. Each
 * unit type has one entry in a serialized list, and its controller is instantiated from the prefab
 * the first time it is needed. The first cut-in started while nothing is animating pauses units
 * and starts one coroutine that polls until every instantiated controller has stopped. That
 * coroutine then fires OnFinished, resumes units and resets the sort counter. Cut-ins started
 * during an animation only play on top with a higher sort order, and they share that same wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    public class CutinCreator : MonoBehaviour
    {
        [SerializeField]
        private BattlePauseManager battlePauseManager;
        [SerializeField]
        private CutinInfo[] cutinList;
        [SerializeField]
        private int baseSortOrder = 300;
        //========================
        public Action OnFinished;
        /// <summary>
        /// Incremented before each cut-in so later ones draw above earlier ones, and reset to
        /// baseSortOrder in Start and when a sequence ends; with 300, the first cut-in gets 301 and
        /// an overlapping second one gets 302.
        /// </summary>
        private int sortOrder;

        [Serializable]
        public class CutinInfo
        {
            public CharacterUnitData.UnitType unitType;
            public GameObject  cutinPrefab;
            [HideInInspector]
            public CutinController cutinController;
        }

        public void StartCutin(CharacterUnitData.UnitType unitType)
        {
            CutinInfo cutinInfo = GetCutinInfo(unitType);
            if (cutinInfo == null) { return; }
            if (cutinInfo.cutinController == null)
            {
                GameObject obj = Instantiate(cutinInfo.cutinPrefab, transform);
                cutinInfo.cutinController = obj.GetComponent<CutinController>();
            }
            sortOrder++;
            cutinInfo.cutinController.SetSortOrder(sortOrder);
            // IsOnAnimation is checked before this StartCutin call, so only the first cut-in of a
            // sequence pauses units and starts the waiting coroutine; overlapping ones reuse that
            // coroutine.
            if ( !IsOnAnimation() )
            {
                battlePauseManager.PauseAllUnits();
                cutinInfo.cutinController.StartCutin();
                StartCoroutine(WaitFinishCutin());
            }
            else
            {
                cutinInfo.cutinController.StartCutin();
            }

        }

        private void Start()
        {
            sortOrder = baseSortOrder;
        }
        /// <summary>
        /// Linear search that returns the first entry matching the unit type; when none matches it
        /// logs an assertion and returns null, which StartCutin treats as no cut-in.
        /// </summary>
        CutinInfo GetCutinInfo(CharacterUnitData.UnitType unitType)
        {
            foreach( CutinInfo cutinInfo in cutinList)
            {
                if ( cutinInfo.unitType == unitType)
                {
                    return cutinInfo;
                }
            }
            Utility.DebugLogAssertion("Not fount unittype.");
            return null;
        }

        IEnumerator WaitFinishCutin()
        {
            while(IsOnAnimation())
            {
                yield return null;
            }
            OnCutinFinished();
        }

        void OnCutinFinished()
        {
            if (OnFinished != null) { OnFinished(); }
            battlePauseManager.ResumeAllUnits();
            sortOrder = baseSortOrder;
        }

        bool IsOnAnimation()
        {
            foreach (CutinInfo cutinInfo in cutinList)
            {
                // Entries whose prefab has not been instantiated yet have no controller and count
                // as not animating.
                if (cutinInfo.cutinController == null) { continue; }
                if (cutinInfo.cutinController.IsOnAnimation) { return true; }
            }
            return false;
        }
    }
}
