/*
 * Fills the attached Text on Start with "UserID " and the saved user ID, or clears the text when
 * no ID is stored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA {
	public class UserIDTextSetter : MonoBehaviour {
		void Start () {
			Text text = GetComponent<Text>();
			SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			
			if (!string.IsNullOrEmpty(saveData.serverDataUser.user_id)) {
				text.text = "UserID " + saveData.serverDataUser.user_id;
			} else {
				text.text = string.Empty;
			}
		}
	}
}
