using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// フレームレート制限
	/// </summary>
	public class SetTargetFrameRate : MonoBehaviour
	{
		[SerializeField]
		private int frameRate = 40;

		private void Start ()
		{
			Application.targetFrameRate = frameRate;

			Destroy(this);
		}
	}
}
