/*
 * A platform that carries the car along x between _MinX and _MaxX. A ShipPos-tagged collider
 * entering _CenterTri starts Move: the body turns dynamic, the direction is set from where the
 * platform stands, and the car is braked, made uncontrollable and parented to it. FixedUpdate
 * pushes it while moving and clamps it at either bound, switching to Wait. Wait freezes it,
 * unparents the car and returns control; a ShipPos collider leaving _ExitTri also triggers it.
 * Finger down left or right of it sets the drive direction, and finger up lets it coast.
 */
using UnityEngine;
using System.Collections;

public class Ship : MonoBehaviour {
	public enum State{
		Wait,
		Move,
	};
	private State m_State;
	
	public GameObject[] _Ignores;
	public GameObject _CenterTri;
	public GameObject _ExitTri;
	
	public enum DriveState{
		Left,
		Right,
		Inertia,
	}
	private DriveState m_DriveState = DriveState.Inertia;
	
	public float _MinX;
	public float _MaxX;
	
	private MS_Exp m_MgrScene;
	private Transform m_Transform;
	
	IEnumerator Start(){
		m_MgrScene = App.MgrScene as MS_Exp;
		m_Transform = transform;
		
		Collider2DEvent.Get(_CenterTri).Event_TriggerEnter2D  += (GameObject go, Collider2D other) => {
			if(other.tag == "ShipPos"){
				_State = State.Move;
			}
		};
		Collider2DEvent.Get(_ExitTri).Event_TriggerExit2D += (GameObject go, Collider2D other) => {
			if(other.tag == "ShipPos"){
				_State = State.Wait;
			}
		};
		
		yield return new WaitForSeconds(1f);
		// After a one-second wait, collisions between this body and each _Ignores collider are
		// ignored.
		foreach(var item in _Ignores){
			Physics2D.IgnoreCollision(item.collider2D, collider2D);
		}
	}
	
	void FixedUpdate(){
		if(_State == State.Move){
			// Crossing a bound snaps x back onto it, and the resulting exact value is what the
			// Move branch of the setter later compares against.
			if(transform.position.x < _MinX){
				transform.position = new Vector3(_MinX, transform.position.y, transform.position.z);
				_State = State.Wait;
			}
			else if(transform.position.x > _MaxX){
				transform.position = new Vector3( _MaxX , transform.position.y, transform.position.z);
				_State = State.Wait;
			}
		
			switch(_DriveState){
			case DriveState.Left:
				// Force is scaled by mass, so the acceleration is 10 units/s² whatever the body's
				// mass.
				rigidbody2D.AddForce( new Vector2(-10,0) * rigidbody2D.mass);
				break;
			case DriveState.Right:
				rigidbody2D.AddForce(new Vector2(10,0) * rigidbody2D.mass);
				break;
			case DriveState.Inertia:
				break;
			}
		}
	}
	
	public State _State {
		get{
			return m_State;
		}
		set{
			if(value == m_State){
				return ;
			}
			switch(value){
			case State.Wait:
				rigidbody2D.isKinematic = true;
				rigidbody2D.velocity = Vector2.zero;
				m_MgrScene._Car.transform.parent = null;
				m_MgrScene._Car._ControlState = Car.ControlState.PlayerControl;
				break;
			case State.Move:
				rigidbody2D.isKinematic = false;
				// Exact equality holds after FixedUpdate clamped the platform at _MinX, so it
				// heads right. Stopped at _MaxX or anywhere else, it heads left.
				if(transform.position.x == _MinX){
					_DriveState = DriveState.Right;
				}
				else{
					_DriveState = DriveState.Left;
				}
				m_MgrScene._Car._DriveState = Car.DriveState.Brake;
				m_MgrScene._Car._ControlState = Car.ControlState.LostControl;
				m_MgrScene._Car.transform.parent = transform;
				OnFingerDown(new FingerEvent());
				break;
			}
			m_State = value;
		}
	}
	
	public DriveState _DriveState {
		get{
			return m_DriveState;
		}
		set{
			if(value == m_DriveState){
				return ;
			}
			switch(value){
			case DriveState.Left:
				break;
			case DriveState.Right:
				break;
			case DriveState.Inertia:
				break;
			}
			m_DriveState = value;
		}
	}
	
	void  OnFingerDown(FingerEvent fingerEvent){
		if(_State == State.Wait){
			return ;
		}
		
		// The camera-to-platform depth makes ScreenToWorldPoint map the touch onto the platform's
		// z plane.
		float distance = Mathf.Abs( m_Transform.position.z - Camera.main.transform.position.z);
		Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(fingerEvent.Position.x,fingerEvent.Position.y,distance));
		
		// Both comparisons are strict, so a touch exactly at the platform's x leaves the direction
		// unchanged.
		if(m_Transform.position.x > pos.x){
			_DriveState = DriveState.Left;
		}
		if(m_Transform.position.x < pos.x){
			_DriveState = DriveState.Right;
		}
	}
	
	void  OnFingerUp(FingerEvent fingerEvent){
		if(_State == State.Wait){
			return ;
		}
		
		_DriveState = DriveState.Inertia;
	}
}
