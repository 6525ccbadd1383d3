/*
 * Plays the timeline that reveals a single gacha product. In Start, it takes the next product from
 * GachaResultHolder and sets the unit detail, the logo and background for its position, and the
 * sound effect for its rarity. It then removes that product from the holder and plays the
 * timeline. The sequence ends when the timeline finishes or a second skip comes in; either way the
 * director is stopped, endEvent fires, and the component disables itself. When destroyed, it
 * clears the holder's IsPlayingResultProduct flag.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Events;
using UnityEngine.UI;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA {
    public class GachaResultProductManager : MonoBehaviour {
        /// <summary>
        /// Logo and background prefab to use for one position.
        /// </summary>
        [System.Serializable]
        public class GachaResultData {
            public CharacterPositionData position;
            public Sprite logo;
            public GameObject prefab;
        }

        [SerializeField] private CollectionUnitDetail unitDetail = null;
        [SerializeField] private PlayableDirector playableDirector = null;
        [SerializeField] private Image logoImage = null;
        [SerializeField] private Transform backgroundParent = null;
        [SerializeField] private GachaResultData[] gachaResultData = null;

        [SerializeField] private CharacterPositionDataList positionList = null;

        [SerializeField] private TimelinePlayablePlaySE soundPlayer = null;
        [SerializeField] private string normalSE = string.Empty;
        [SerializeField] private string rareSE = string.Empty;
        [SerializeField] private CharacterPositionData rareSoundPosition = null;

        public UnityEvent endEvent;

        /// <summary>
        /// Timeline time in seconds that the first skip jumps to.
        /// </summary>
        [SerializeField] private float skipTime = 1.5f;

        void OnDestroy() {
            // The holder may already be gone when this object is destroyed, so the flag is only
            // cleared if the instance still exists.
            if (SingletonMonoBehaviour<GachaResultHolder>.IsNullInstance) {
                return;
            }

            SingletonMonoBehaviour<GachaResultHolder>.Instance.IsPlayingResultProduct = false;
        }

        /// <summary>
        /// Skipping takes two steps. With skipTime 1.5 and the timeline at 0.4, the first call
        /// jumps to 1.5 and returns. A call at or after 1.5 stops the timeline and ends it.
        /// </summary>
        public void Skip() {
            if (skipTime > playableDirector.time) {
                playableDirector.time = skipTime;
                return;
            }
            playableDirector.Stop();
            endEvent.Invoke();
            // Disabling stops Update, so endEvent is not fired a second time by the done check.
            enabled = false;
        }
        
        void Start() {
            var lotData = SingletonMonoBehaviour<GachaResultHolder>.Instance.GetProduct();
            if (lotData != null) {
                unitDetail.SetGachaProductData(lotData.unitID);

                var pos = positionList.ConvertToPositionData(lotData.rarity);
                var data = GetData(pos);
                if (data != null) {
                    SetInfo(data);
                }

                SetSound(lotData.rarity);
            }
            
            // The product is removed even when none was returned, and the timeline still plays
            // with whatever was set before.
            SingletonMonoBehaviour<GachaResultHolder>.Instance.RemoveProduct();

            playableDirector.Play();
        }

        void Update() {
            // An invalid graph counts as finished too, so the sequence still ends if the director
            // has no usable graph.
            if ( !playableDirector.playableGraph.IsValid() || playableDirector.playableGraph.IsDone() ) {
                playableDirector.Stop();
                endEvent.Invoke();
                enabled = false;
            }
        }

        /// <summary>
        /// First entry matching the position, or null with an assertion log; a null result means
        /// Start skips the logo and background.
        /// </summary>
        private GachaResultData GetData(CharacterPositionData position) {
            foreach (var data in gachaResultData) {
                if (data.position == position) {
                    return data;
                }
            }

            Utility.DebugLogAssertion( "Not found GachaResultData." );

            return null;
        }
        
        private void SetInfo(GachaResultData data) {
            logoImage.sprite = data.logo;
            Instantiate(data.prefab, backgroundParent);
        }

        private void SetSound(int rarity) {
            // Any rarity at or above the threshold position's rarity gets the rare sound; for
            // example, with a threshold of 4, rarity 4 or 5 plays rareSE.
            string sound = ( rarity >= rareSoundPosition.rarity ) ? rareSE : normalSE;
            soundPlayer.FileName = sound;
        }
    }
}
