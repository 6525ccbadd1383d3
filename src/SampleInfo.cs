/*
 * Draws immediate-mode GUI text about the tween library's features, with a button that opens its
 * documentation site in the device's browser.
 */
using UnityEngine;

//SAMPLE INFO - text displaying iTween capabilities

public class SampleInfo : MonoBehaviour
{
    void OnGUI()
    {
        GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
        // The label and the link button share one row, and this group has to be closed by the
        // EndHorizontal below.
        GUILayout.BeginHorizontal();
        GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
        if (GUILayout.Button("http://itween.pixelplacement.com"))
        {
            Application.OpenURL("http://itween.pixelplacement.com");
        }
        GUILayout.EndHorizontal();
    }
}
