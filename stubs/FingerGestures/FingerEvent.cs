// Stand-in for FingerGestures' FingerEvent: the argument of the OnFingerDown / OnFingerUp messages
// the host sends; it carries the screen position of the finger.
using UnityEngine;

public class FingerEvent
{
    public Vector2 Position { get; set; }
}
