/*
 * Pairs skills with the PlayableDirector that plays their animation, as set in the inspector.
 * Initialize hides the object of each assigned director, and GetAnimationInfo looks up the entry
 * for a skill.
 */
using UnityEngine;

using UnityEngine.Playables;

namespace LORBEVIA
{
    public class AttackAnimationSelector : MonoBehaviour {
        [SerializeField]
        private AnimationInfo[] skillAnimData;

        [System.Serializable]
        public class AnimationInfo
        {
            public SkillData skillData;
            public PlayableDirector director;
        }

        public AnimationInfo[] SkillAnimData
        {
            get { return skillAnimData; }
            set { skillAnimData = value; }
            
        }

        /// <summary>
        /// 指定されたアニメーション情報を返す
        /// </summary>
        public AnimationInfo GetAnimationInfo(SkillData data)
        {
            // Scans in order and returns the first entry whose skillData equals data, so among
            // duplicates the earlier entry wins. If nothing matches, it logs a warning and returns
            // null.
            foreach(AnimationInfo info in skillAnimData)
            {
                if(info.skillData == data)
                {
                    return info;
                }
            }

            Utility.DebugLogWarning("Not found animation data");
            return null;
        }
        
        public void Initialize()
        {
            foreach(AnimationInfo info in skillAnimData)
            {
                // Entries without a director are skipped.
                if (info.director == null) continue;
                info.director.gameObject.SetActive(false);
            }
        }
    }
}
