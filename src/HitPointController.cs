/*
 * Holds an enemy's hit points, clamping each update into 0 to MaxHP and passing it to the change
 * callback, the gauge and the debug text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	public class HitPointController : MonoBehaviour
	{
		public System.Action<int,int> OnHpChanged = null;

		[SerializeField]
		private GaugeSetter enemyHealthGauge = null;

		[SerializeField] private Text debugText = null;

		int maxHP = 0;
		int currentHP = 0;

		public int MaxHP
		{
			set { maxHP = value; }
			get { return maxHP; }
		}
		public int CurrentHP
		{
			get { return currentHP; }
		}

		public void SetEnemyHP(int current)
		{
			var prev = currentHP;
			// MaxHP must be set first: with max 100, -20 becomes 0; with max still 0 every value
			// becomes 0. The callback fires even when the value is unchanged.
			currentHP = Mathf.Clamp(current, 0, maxHP);

			if(OnHpChanged != null)
			{
				OnHpChanged(prev, currentHP);
			}

			if(enemyHealthGauge)
			{
				enemyHealthGauge.SetGauge(maxHP, currentHP);
			}

			SetDebugHp();
		}

		public bool IsDead()
		{
			return (currentHP <= 0);
		}

		public void SetDebugHp()
		{
			if(Debug.isDebugBuild && debugText != null)
			{
				debugText.text = string.Format("{0}/{1}", currentHP, maxHP);
			}
		}
	}
}
