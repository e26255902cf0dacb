/*
 * When the car's body collider enters this trigger, the linked water switches to Animation mode.
 */
using UnityEngine;

public class EnterGuanDao : MonoBehaviour {
	public Water _Water;
	
	void  OnTriggerEnter2D (Collider2D other){
		if(other.gameObject == ((MS_Exp)App.MgrScene)._Car._BodyCollider){
			_Water._Type = Water.Type.Animation;
		}
	}
}
