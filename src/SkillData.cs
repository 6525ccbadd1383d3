/*
 * Import asset naming a skill and its targetCount, which defaults to 0.
 */
using UnityEngine;

namespace LORBEVIA
{
	[CreateAssetMenu(menuName = "LORBEVIA/Data/SkillData")]
    public class SkillData : ImportableObjectBase
    {
        public string skillName;
        public int targetCount = 0;

    }
}
