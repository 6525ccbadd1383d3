/*
 * Destroys its GameObject when the attached TypefaceAnimator raises onComplete: after delay
 * seconds when delay is positive, otherwise at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA {
public class DestroySelfOnTypefaceAnimator : MonoBehaviour {
	[SerializeField] float delay = 0;

	void Start () {
		// Requires a TypefaceAnimator on the same object.
		GetComponent<TypefaceAnimator>().onComplete.AddListener(DestroySelf);
	}

	public void DestroySelf() {
		if (this.delay > 0) {
			StartCoroutine(DestroySelfExecute());
		} else {
			Destroy(gameObject);
		}
	}

	IEnumerator DestroySelfExecute() {
		yield return new WaitForSeconds(this.delay);
		Destroy(gameObject);
	}
}
}
