/*
 * Slides the object in from one local position to a center point with an exponential ease-out.
 * When that move completes, iTween calls CutOut by name, which carries the object on to the final
 * position with an ease-in. Start runs the sequence once, and OnDestroy stops any tween still
 * running on the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA {
public class TweenCutIn : MonoBehaviour {
	
	[SerializeField] private Image cutInImage;
	public Image CutInImage { get {return cutInImage;} }

	[SerializeField] private Vector3 from	= Vector3.zero;
	[SerializeField] private Vector3 center = Vector3.zero;
	[SerializeField] private Vector3 to 	= Vector3.zero;

	[SerializeField] private float time = 1.0f;

	private void Start() {
		CutIn();
	}

	private void CutIn() {
		transform.localPosition = from;
		this.MoveTo(from, center, time, iTween.EaseType.easeOutExpo, "CutOut");
	}

	private void CutOut() {
		this.MoveTo(center, to, time, iTween.EaseType.easeInExpo);
	}

	/// <summary>
	/// Only the x and y of the target are tweened. The start is wherever the object stands when the
	/// call is made, which CutIn sets just before calling this.
	/// </summary>
	private void MoveTo(Vector2 from, Vector2 to, float time, iTween.EaseType easeType, string callback = "") {
		Hashtable ht = new Hashtable();
		ht.Add("x", to.x);
		ht.Add("y", to.y);
		ht.Add("time", time);
		ht.Add("easetype", easeType);
		ht.Add("islocal", true);

		if (!string.IsNullOrEmpty(callback)) {
			ht.Add("oncompletetarget", this.gameObject);
			ht.Add("oncomplete", callback);
		}
		iTween.MoveTo(this.gameObject, ht);
	}

	private void OnDestroy() {
		iTween.Stop(this.gameObject);
	}
}
}
