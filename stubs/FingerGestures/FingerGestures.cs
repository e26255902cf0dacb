// Stand-in for FingerGestures' FingerGestures class: Touches lists the fingers now on the screen,
// read from the engine's Input touches each time it is read (touches that ended are left out).
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures
{
    public class Finger
    {
        public Vector2 Position;
    }

    public static List<Finger> Touches
    {
        get
        {
            List<Finger> fingers = new List<Finger>();
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    continue;
                }
                fingers.Add(new Finger { Position = touch.position });
            }
            return fingers;
        }
    }
}
