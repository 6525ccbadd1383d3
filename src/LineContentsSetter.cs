/*
 * Holds the header and contents Text pair for one list line, so callers can set both in a single
 * call or reach either directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA {
    public class LineContentsSetter : MonoBehaviour {
        [SerializeField] private Text header = null;
        [SerializeField] private Text contents = null;

        public Text Header {
            get {
                return header;
            }
        }

        public Text Contents {
            get {
                return contents;
            }
        }

        /// <summary>
        /// Both fields must be assigned in the inspector; empty strings blank a field.
        /// </summary>
        public void SetText(string header, string contents) {
            this.header.text = header;
            this.contents.text = contents;
        }
    }
}
