/*
 * Plays the same named state on every Animator in the configured list.
 */
using UnityEngine;

namespace LORBEVIA {
public class AnimatorPauseController : MonoBehaviour  {
	[SerializeField] Animator[] animatorObject;

	public void Play(string state) {
		for (int i = 0; i < animatorObject.Length; i++) {
			animatorObject[i].Play(state);
		}
	}
}
}
