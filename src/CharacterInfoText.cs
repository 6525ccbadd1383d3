/*
 * Labels one unit with its name and attack, hiding the text while the unit is Dead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	public class CharacterInfoText : MonoBehaviour
	{
		[SerializeField] private Text infoText = null;

		UnitController unit = null;
		/// <summary>
		/// Last condition drawn; it starts null, so the text is built the first time the unit has a
		/// condition and again whenever that condition object differs.
		/// </summary>
		CharacterUnitCondition unitCondition = null;

		private static readonly string TextFormat = "{0}\nATK:{1}";

		public void SetUnit(UnitController unit)
		{
			this.unit = unit;
		}

		void Update()
		{
			if(unit == null || unit.UnitParam == null)
			{
				return;
			}

			var isDisp = !(unit.CurrentState == UnitController.UnitState.Dead);
			if(infoText.enabled != isDisp)
			{
				infoText.enabled = isDisp;
			}

			if(unit.UnitParam.UnitCondition != unitCondition)
			{
				UpdateInfo();
			}
		}

		private void UpdateInfo()
		{
			unitCondition = unit.UnitParam.UnitCondition;
			string name = unit.UnitParam.CharacterName;
			int attack = unit.UnitParam.Attack;
			infoText.text = string.Format(TextFormat, name, attack);
		}
	}
}
