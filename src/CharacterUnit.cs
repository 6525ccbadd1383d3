/*
 * Component that holds one unit's CharacterUnitCondition and exposes its name, attack values, type
 * and skills as read-only pass-through properties. SetUnitData must run before any of those
 * properties is read, since each one dereferences the stored condition.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class CharacterUnit : MonoBehaviour
    {
        private CharacterUnitCondition unitCondition;

        public CharacterUnitCondition UnitCondition { get { return unitCondition; } }
        public string CharacterName { get { return unitCondition.CharacterName; } }
        public int Attack { get { return unitCondition.Attack; } }
        public float AttackInterval { get { return unitCondition.AttackInterval; } }
        public float AttackDelay { get { return unitCondition.AttackDelay; } }
        public CharacterUnitData.UnitType UnitType { get { return unitCondition.UnitType; } }
        public UseSkillInfo[] Skills { get { return unitCondition.Skills; } }

        public void SetUnitData(CharacterUnitCondition data)
        {
            unitCondition = data;
        }
    }
}
