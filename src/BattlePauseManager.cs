/*
 * Collects every UnitController under the character and enemy parents on Start, inactive ones
 * included, then pauses or resumes them as groups, optionally skipping one unit; calls made before
 * Start find empty lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
	public class BattlePauseManager : MonoBehaviour
	{
		[SerializeField]
		private GameObject characterUnitParent;
		[SerializeField]
		private GameObject enemyUnitParent;

		private List<UnitController> characters = new List<UnitController>();
		private List<UnitController> enemy = new List<UnitController>();

		private void Start()
		{
			var players = characterUnitParent.GetComponentsInChildren<UnitController>(true);
			var enemies = enemyUnitParent.GetComponentsInChildren<UnitController>(true);
			foreach(var unit in players)
			{
				characters.Add(unit);
			}
			foreach(var unit in enemies)
			{
				enemy.Add(unit);
			}
		}

		public void PauseAllUnits()
		{
			// The cast picks the UnitController overload, because a bare null would match both
			// PauseEnemy overloads.
			PauseEnemy((UnitController)null);
			PauseCharacter(null);
		}

		public void ResumeAllUnits()
		{
			ResumeEnemy(null);
			ResumeCharacter(null);
		}

		public void PauseCharacter(UnitController ignoreUnit = null)
		{
			PauseUnits(characters, ignoreUnit);
		}

		/// <summary>
		/// Skips enemies whose Animator equals the one given, so passing null skips any enemy whose
		/// Animator is null.
		/// </summary>
		public void PauseEnemy(UnitAnimator ignoreUnit)
		{
			foreach(var unit in enemy)
			{
				if(unit.Animator == ignoreUnit)
				{
					continue;
				}
				unit.Pause();
			}
		}

		public void PauseEnemy(UnitController ignoreUnit = null)
		{
			PauseUnits(enemy, ignoreUnit);
		}

		public void ResumeCharacter(UnitController ignoreUnit = null)
		{
			ResumeUnits(characters, ignoreUnit);
		}

		public void ResumeEnemy(UnitController ignoreUnit = null)
		{
			ResumeUnits(enemy, ignoreUnit);
		}

		/// <summary>
		/// With a null ignoreUnit, every unit in the list is paused.
		/// </summary>
		private void PauseUnits(List<UnitController> list, UnitController ignoreUnit = null)
		{
			foreach(var unit in list)
			{
				if(ignoreUnit != null && ignoreUnit == unit)
				{
					continue;
				}
				unit.Pause();
			}
		}

		private void ResumeUnits(List<UnitController> list, UnitController ignoreUnit = null)
		{
			foreach(var unit in list)
			{
				if(ignoreUnit != null && ignoreUnit == unit)
				{
					continue;
				}
				unit.Resume();
			}
		}
	}
}
