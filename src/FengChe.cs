/*
 * Plays one of two iron-wheel rotation sounds at random whenever an object tagged "Car" collides
 * with this object.
 */
using UnityEngine;

public class FengChe : MonoBehaviour
{
    private void Start()
    {
        Collider2DEvent.Get(gameObject).Event_ColliderEnter2D += delegate(GameObject go, Collision2D other)
        {
            if (other.gameObject.tag == "Car")
            {
                App.MgrAudio.RandomPlay(new string[]{ "iron_wheel_rotate_1", "iron_wheel_rotate_2" });
            }
        };
    }
}
