/*
 * Coin pickup. When the car enters the coin's trigger, it plays a sound, calls the car's Happy,
 * starts BeEat and disables the collider so the pickup fires once. End destroys the whole object.
 */
using UnityEngine;

public class Money : MonoBehaviour {
	public GameObject _Money;
	
	void Start(){
		Collider2DEvent.Get(_Money).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if(other.gameObject == ((MS_Exp)App.MgrScene)._Car.gameObject){
				App.MgrAudio.MultPlay("coin_magic",1f,1f);
				((MS_Exp)App.MgrScene)._Car.Happy();
				_Money.GetComponent<Animator>().Play("BeEat");
				_Money.collider2D.enabled = false;
			}
		};			
	}
	
	private void End(){
		Destroy(gameObject);
	}
}
