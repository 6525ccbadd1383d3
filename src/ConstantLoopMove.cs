/*
 * Moves the object along a straight line from one point to another at constant speed, jumping back
 * to the start after each cycle of duration seconds. Start sets the cycle timer to match the
 * current position, and Update advances it only while StartMove has movement turned on.
 */
namespace LORBEVIA
{
	using UnityEngine;

	public class ConstantLoopMove : MonoBehaviour
	{
		[SerializeField]
		private float duration = 1f;

		[SerializeField]
		private Vector3 from = Vector3.zero;
		[SerializeField]
		private Vector3 to = Vector3.zero;

		[SerializeField]
		private bool isPlayOnAwake = true;

		private float time = 0f;
		private Vector3 moveVec = Vector3.zero;

		private bool isOnMove = false;

		public void StartMove(bool isStart)
		{
			this.isOnMove = isStart;
		}

		// Use this for initialization
		private void Start()
		{
			// The timer starts at the fraction of the path already covered; with duration 2, a
			// position halfway along gives 1 second.
			this.time = this.duration * CalcCurrentTime(this.transform.localPosition);
			this.moveVec = this.to - this.from;

			StartMove(this.isPlayOnAwake);
		}

		// Update is called once per frame
		private void Update()
		{
			if (!this.isOnMove)
			{
				return;
			}

			// Adding duration before the modulo keeps the result within 0 to duration; with
			// duration 1, time 0.9 and delta 0.2, this gives 2.1 % 1 = 0.1.
			this.time = (this.time + Time.deltaTime + this.duration) % this.duration;
			ConstantMove();
		}

		private float CalcCurrentTime(Vector3 current)
		{
			float totalDist = Vector3.Distance(this.from, this.to);
			float currentDist = Vector3.Distance(this.from, current);

			return currentDist / totalDist;
		}

		private void ConstantMove()
		{
			this.transform.localPosition = this.from + this.moveVec * (this.time / this.duration);
		}
	}
}
