/*
 * Keeps its Animator disabled until the scene's car enters _EnterTri. It then plays ReFly with a
 * random FlyType from 1 to 5, since Random.Range's int maximum is exclusive. m_CanFly blocks
 * further triggers until Reset. End fades it out, and 3 s later Reset fades it back in, returns to
 * Idle, re-arms the trigger, and disables the animator again after 0.1 s.
 */
using UnityEngine;

public class PuGongYing : MonoBehaviour {
	public GameObject _EnterTri;
	
	private MS_Exp m_MgrScene;
	private Animator m_Animator;
	
	private bool m_CanFly = true;
	
	void Start(){
		gameObject.AddComponent<AE_Audio>();
        m_MgrScene = App.MgrScene as MS_Exp;
		m_Animator = GetComponent<Animator>();
		m_Animator.enabled = false;
		
		Collider2DEvent.Get(_EnterTri).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if(other.gameObject == m_MgrScene._Car.gameObject && m_CanFly){
				m_CanFly = false;
				m_Animator.enabled = true;
				m_Animator.Play("ReFly");
				
				m_Animator.SetInteger("FlyType", Random.Range(1,6));
			}
		};			
	}
	
	
	private void End(){
		TweenAlpha.Begin(gameObject, 0.3f, 0);
		
		App.MgrTool.YieldMethod(3f, delegate() {
			Reset ();
		});
	}
	
	private void Reset(){
		TweenAlpha.Begin(gameObject, 0.5f, 1);
		m_Animator.Play("Idle");
		m_CanFly = true;
		App.MgrTool.YieldMethod(0.1f, delegate() {
			m_Animator.enabled = false;
		});
	}
}
