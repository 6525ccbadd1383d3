/*
 * Loops this object 2 units along x and back, with exponential easing.
 */
using UnityEngine;

//MOVE SAMPLE - a move instruction with a looped ease type

public class MoveSample : MonoBehaviour
{
    void Start()
    {
        iTween.MoveBy(gameObject, iTween.Hash("x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1));
    }
}
