/*
 * Rocks this object a quarter turn about x and back forever, overshooting slightly at each end,
 * after a 0.4 s delay.
 */
using UnityEngine;

//ROTATE SAMPLE - a rotate-by instruction with an optional looped “easeType”

public class RotateSample : MonoBehaviour
{
    void Start()
    {
        iTween.RotateBy(gameObject, iTween.Hash("x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
    }
}
