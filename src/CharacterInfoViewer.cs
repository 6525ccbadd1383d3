/*
 * Creates one CharacterInfoText label per battle character at Start and lets ChangeVisible toggle
 * the whole set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	public class CharacterInfoViewer : MonoBehaviour
	{
		[SerializeField] private BattleManager battleManager = null;

		[SerializeField] private GameObject textPrefab = null;

		[SerializeField] private bool isActiveOnStart = false;

		[SerializeField] private Vector3 offset = Vector3.zero;

		public void ChangeVisible()
		{
			var isActive = gameObject.activeInHierarchy;
			gameObject.SetActive(!isActive);
		}

		void Start()
		{
			var characters = battleManager.Characters;
			for(int i=0;i<characters.Length;i++)
			{
				var textObj = Instantiate(textPrefab, transform, false);
				Vector3 worldPoint = characters[i].transform.position;
				// Placed once at the main camera's screen point for the character's position plus
				// offset; labels do not follow later movement.
				textObj.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPoint + offset);

				var entry = textObj.GetComponent<CharacterInfoText>();
				entry.SetUnit(characters[i]);
			}
			// Done after spawning so the labels exist even when the viewer starts hidden.
			gameObject.SetActive(isActiveOnStart);
		}
	}
}
