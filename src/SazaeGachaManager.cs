/*
 * Runs the sequence that releases units one by one. Awake fills the queue from the lot data.
 * StartAnimation then spawns one queued unit every interaval seconds, each under a movement
 * prefab. Units with IgnoreUnitID use the through movement and are drawn with a random position
 * picked by weight from replaceTable. Every other unit uses the enter movement, plays a sound and
 * may shake the animator. Each unit's GachaUnitEventReciver callback lowers the counters. Once the
 * queue and the in-flight count reach zero and no shake is running, Update plays the director.
 * Skip stops spawning and plays the director at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace LORBEVIA {
    public class SazaeGachaManager : GachaProductHolder {
        [System.Serializable]
        public class GachaUnit {
            public CharacterPositionData position;
            public GameObject prefab;
        }

        [System.Serializable]
        public class RarityProbability {
            public CharacterPositionData position;
            public int probability;
        }

        [SerializeField] private CharacterPositionDataList positionList;
        [SerializeField] private GachaUnit[] gachaUnits;
        [SerializeField] [Header("ハズレユニットの演出振り分け")] private RarityProbability[] replaceTable;

        [SerializeField] private Animator gachaAnimator;
        [SerializeField] private PlayableDirector director;
        [SerializeField] private Transform unitParent;
        [SerializeField] private GameObject enterMovementPrefab;
        [SerializeField] private GameObject throughMovementPrefab;

        [SerializeField] private int enterUnitSortOrder = 5;
        [SerializeField] private int throwUnitSortOrder = 100;
        [SerializeField] private float interaval = 0.5f;

        [SerializeField] private Text leftCounter;

        /// <summary>
        /// Units spawned whose movement has not finished. Update waits for this to reach zero
        /// before finishing.
        /// </summary>
        private int animationUnitsCount;
        /// <summary>
        /// Units not yet finished, shown in leftCounter. It starts from the queue size and drops by
        /// one per finished unit.
        /// </summary>
        private int leftUnitsCount;

        private bool isOnDischargedAnimation;
        /// <summary>
        /// True while CrossFadeAnimation runs, which holds back the finishing check in Update.
        /// </summary>
        private bool isOnWaitAnimation;

        [SerializeField] private string onGetUnitSE = string.Empty;
        /// <summary>
        /// -1 until the first entering unit reserves a channel; every later entry sound reuses that
        /// channel.
        /// </summary>
        private int useSEChannel = -1;

        private static readonly string IgnoreUnitID = "Unit00000";

        public void StartAnimation() {
            // Started by name so that the name-based StopCoroutine calls in Skip and OnDestroy can
            // stop it.
            StartCoroutine("DischargeAnimation");
            isOnDischargedAnimation = true;
        }

        public void Skip() {
            if (!isOnDischargedAnimation) {
                return;
            }

            // Units already spawned keep moving, and their callbacks still lower the counters
            // after the director starts.
            isOnDischargedAnimation = false;
            StopCoroutine("DischargeAnimation");
            director.Play();
        }

        void Awake() {
            GetDischargedUnits();
            // Awake runs before StartAnimation, so the queue is full before spawning begins.
            leftUnitsCount = dischargedUnitQueue.Count;
            leftCounter.text = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("SazaeGachaLeftCountFormat"), leftUnitsCount);
        }

        void Update() {
            if (!isOnDischargedAnimation) {
                return;
            }

            if (isOnWaitAnimation) {
                return;
            }

            // The director is played here only once, because the flag is cleared at the same time.
            if (dischargedUnitQueue.Count <= 0 && animationUnitsCount <= 0) {
                isOnDischargedAnimation = false;
                director.Play();
            }
        }

        void OnDestroy() {
            StopCoroutine("DischargeAnimation");
        }
        
        private IEnumerator DischargeAnimation() {
            while (dischargedUnitQueue.Count > 0) {
                CreateUnit(dischargedUnitQueue.Dequeue());
                yield return new WaitForSeconds(interaval);
            }
        }

        private void CreateUnit(GachaLotData data) {
            bool isNope = IsNope(data.unitID);
            var pos = (isNope) ? LotteryPosition() : positionList.ConvertToPositionData(data.rarity);
            var prefab = GetPrefab(pos);
            var movement = (isNope) ? throughMovementPrefab : enterMovementPrefab;

            var product = Spawn(movement, prefab, isNope);

            // The count goes up right after spawning, so Update cannot see an empty queue with no
            // units in flight between the dequeue and the spawn.
            ++animationUnitsCount;

            var unitEventReciver = product.GetComponent<GachaUnitEventReciver>();

            // OnUnitEnter is added before DecrementUnitsCount, so when the unit finishes, the
            // sound and shake run before the counters drop.
            if (!isNope) {
                unitEventReciver.OnFinished += OnUnitEnter;
            }

            unitEventReciver.OnFinished += DecrementUnitsCount;
        }

        private GameObject Spawn(GameObject movementPrefab, GameObject prefab, bool isThrow) {
            var motionObj = Instantiate(movementPrefab, unitParent);
            var obj = Instantiate(prefab, motionObj.transform);
            // Through units get throwUnitSortOrder (100 by default) so they draw above the
            // entering units at enterUnitSortOrder (5).
            var sortOrder = (isThrow) ? throwUnitSortOrder : enterUnitSortOrder;
            obj.GetComponent<SpriteRenderer>().sortingOrder = sortOrder;
            // Returns the movement object, which carries the GachaUnitEventReciver, rather than
            // the unit sprite object.
            return motionObj;
        }

        private CharacterPositionData LotteryPosition() {
            var denominator = CalcDenominator(replaceTable);
            // Unity's integer Random.Range excludes the maximum, so the roll lies in [0,
            // denominator).
            var rand = Random.Range(0, denominator);

            return SelectPosition(replaceTable, rand);
        }
        
        /// <summary>
        /// Walks cumulative weights. With weights 10 and 30, a roll of 25 fails against 10 and
        /// succeeds against 40, picking the second entry.
        /// </summary>
        private CharacterPositionData SelectPosition(RarityProbability[] gachaTable, int rand) {
            int currentProbability = 0;

            foreach (var d in gachaTable) {
                currentProbability += d.probability;

                if (rand < currentProbability) {
                    return d.position;
                }
            }

            Utility.DebugLogAssertion("Not found probability data.");

            // Falls back to the first entry if no cumulative weight exceeds the roll.
            return gachaTable[0].position;
        }

        private int CalcDenominator(RarityProbability[] table) {
            int denominator = 0;

            foreach (var pro in table) {
                denominator += pro.probability;
            }

            return denominator;
        }

        private GameObject GetPrefab(CharacterPositionData position) {
            foreach (var gachaUnit in gachaUnits) {
                if (gachaUnit.position == position) {
                    return gachaUnit.prefab;
                }
            }

            Utility.DebugLogError("Not found position. Position: " + position);

            return null;
        }

        private bool IsNope(string id) {
            return id == IgnoreUnitID;
        }

        private void DecrementUnitsCount() {
            --animationUnitsCount;
            --leftUnitsCount;
            leftCounter.text = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("SazaeGachaLeftCountFormat"), leftUnitsCount);
        }

        private void OnUnitEnter() {
            // Starts a shake only from the Default state, so units arriving mid-shake do not
            // restart it.
            if (gachaAnimator.GetCurrentAnimatorStateInfo(0).IsName("Default")) {
                StartCoroutine(CrossFadeAnimation("Shake", "Default"));
            }

            if (useSEChannel == -1) {
                useSEChannel = SingletonMonoBehaviour<SEPlayer>.Instance.FindFreeChannel();
            }

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayFixedChannel(onGetUnitSE, useSEChannel, SEPlayer.Tag.SE, 0.4f);
        }

        /// <summary>
        /// First waits until the animator reports the wait state, then until it returns to the
        /// complete state; that return must come from the animator's own transitions.
        /// </summary>
        private IEnumerator CrossFadeAnimation(string waitAnimationName, string completeAnimationName) {
            isOnWaitAnimation = true;
            gachaAnimator.CrossFadeInFixedTime(waitAnimationName, 0.0f);

            while (true) {
                var stateInfo = gachaAnimator.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.IsName(waitAnimationName)) {
                    break;
                }

                yield return null;
            }

            while (true) {
                var stateInfo = gachaAnimator.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.IsName(completeAnimationName)) {
                    break;
                }

                yield return null;
            }

            isOnWaitAnimation = false;
        }
    }
}
