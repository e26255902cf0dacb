/*
 * When the car's body collider leaves this trigger, the linked water switches back to Interaction
 * mode.
 */
using UnityEngine;

public class ExitGuanDao : MonoBehaviour {
	public Water _Water;
	
	void  OnTriggerExit2D (Collider2D other){
		if(other.gameObject == ((MS_Exp)App.MgrScene)._Car._BodyCollider){
			_Water._Type = Water.Type.Interaction;
		}
	}
}
