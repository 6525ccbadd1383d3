/*
 * Shows "Version " and the application version on the attached Text at Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA {
	public class VersionTextSetter : MonoBehaviour {
		void Start () {
			Text text = GetComponent<Text>();
			text.text = "Version " + Application.version;
		}
	}
}
