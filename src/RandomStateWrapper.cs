/*
 * Keeps its own Random.State apart from Unity's global one: every draw swaps the stored state in,
 * draws, and restores the global state, so other code's random sequence is unaffected.
 */
using UnityEngine;

namespace LORBEVIA
{
	[System.Serializable]
	public class RandomStateWrapper
	{
		[SerializeField] private int seed = 0;
		[SerializeField] private Random.State state = new Random.State();
		private Random.State temporaryState = new Random.State();

		public RandomStateWrapper(int seed)
		{
			InitState(seed);
		}

		public RandomStateWrapper(int seed, Random.State state)
		{
			this.seed = seed;
			this.state = state;
			this.temporaryState = state;
		}

		public int Seed
		{
			get { return seed; }
		}

		public Random.State RandomState
		{
			get { return state; }
		}

		public void InitState(int seed)
		{
			this.seed = seed;
			var tempState = Random.state;
			Random.InitState(seed);
			state = Random.state;
			temporaryState = Random.state;
			Random.state = tempState;
		}

		public void UpdateState()
		{
			// Range only records the advanced state; until UpdateState commits it, repeated Range
			// calls with the same bounds return the same value.
			state = temporaryState;
		}

		public int Range(int min, int max)
		{
			var tempState = Random.state;
			Random.state = state;
			var result = Random.Range(min, max);
			temporaryState = Random.state;
			Random.state = tempState;
			return result;
		}
	}
}
