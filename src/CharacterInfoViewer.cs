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
			var unitController = battleManager.Characters;
			for(int i=0;i<unitController.Length;i++)
			{
				var texts = Instantiate(textPrefab, transform, false);
				Vector3 worldPoint = unitController[i].transform.position;
				texts.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPoint + offset);

				var entry = texts.GetComponent<CharacterInfoText>();
				entry.SetUnit(unitController[i]);
			}
			gameObject.SetActive(isActiveOnStart);
		}
	}
}
