/*
 * Ends a run. A pre-end trigger marks the car PreArrived. The destination's own trigger marks it
 * Arrived, requests the NewCar scene load and ends the background music through MS_Exp.EndBGAudio.
 */
using UnityEngine;

public class Destnation : MonoBehaviour
{
    public GameObject _PreEndTri;

	void Start()
    {
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            // App.MgrScene is cast again on each trigger rather than cached, so it is read at
            // trigger time.
            if (other.gameObject == (App.MgrScene as MS_Exp)._Car.gameObject)
            {
                (App.MgrScene as MS_Exp)._Car._DriveState = Car.DriveState.Arrived;
                App.MgrLevel.Load("NewCar", 4.0f, LoadType.LoadingCacheStreamFadeInAsync);
                (App.MgrScene as MS_Exp).EndBGAudio();
            }
        };

        Collider2DEvent.Get(_PreEndTri).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == (App.MgrScene as MS_Exp)._Car.gameObject)
            {
                (App.MgrScene as MS_Exp)._Car._DriveState = Car.DriveState.PreArrived;
            }
        };
	}
}
