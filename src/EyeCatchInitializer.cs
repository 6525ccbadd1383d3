/*
 * Resets the local rotation of each listed UI object to identity, on Start and on every later
 * Initialize call; each entry needs a RectTransform.
 */
namespace LORBEVIA
{
	using UnityEngine;

	public class EyeCatchInitializer : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] targetObject;
		
		private void Start()
		{
			Initialize();
		}

		public void Initialize()
		{
			for (int i = 0; i < this.targetObject.Length; i++)
			{
				this.targetObject[i].GetComponent<RectTransform>().localRotation = Quaternion.identity;
			}
		}
	}
}
