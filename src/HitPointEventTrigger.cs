/*
 * Turns enemy hit point changes into BattleEventTrigger triggers by replacing the enemy's
 * OnHpChanged handler at Start.
 */
using UnityEngine;

namespace LORBEVIA
{
	public class HitPointEventTrigger : MonoBehaviour
	{
		[SerializeField] private BattleEventTrigger reciver = null;
		[SerializeField] private HitPointController enemy = null;

		void Start()
		{
			enemy.OnHpChanged = SendTrigger;
		}

		void SendTrigger(int prev, int current)
		{
			// Only one trigger fires per change, checking death first and then borders from lowest
			// up: each border is max times one minus the fraction, so with max 1000 OnDamage_85
			// uses 150, _70 300, _50 500 and _30 700. A drop from 1000 to 100 raises only
			// OnDamage_85.
			var max = enemy.MaxHP;

			// OnDead
			if(prev > 0 && current <= 0)
			{
				reciver.OnTrigger(EnemySerifData.TriggerType.OnDead, null);
				return;
			}

			// OnDamage_85
			var border = max * (1.0 - 0.85f);
			if(prev >= border && current < border)
			{
				reciver.OnTrigger(EnemySerifData.TriggerType.OnDamage_85, null);
				return;
			}

			// OnDamage_70
			border = max * (1.0 - 0.70f);
			if(prev >= border && current < border)
			{
				reciver.OnTrigger(EnemySerifData.TriggerType.OnDamage_70, null);
				return;
			}

			// OnDamage_50
			border = max * (1.0 - 0.5);
			if(prev >= border && current < border)
			{
				reciver.OnTrigger(EnemySerifData.TriggerType.OnDamage_50, null);
				return;
			}

			// OnDamage_30
			border = max * (1.0 - 0.30f);
			if(prev >= border && current < border)
			{
				reciver.OnTrigger(EnemySerifData.TriggerType.OnDamage_30, null);
				return;
			}
		}
	}
}
