/*
 * Shows a saved car as a frozen display model in the car list and handles opening or deleting it.
 * Init rebuilds the body sprite from the saved image, then adds the top light, both wheels wired
 * to their joints with rotation locked, and the decorations. Start enters Open and, one second
 * later, freezes every child body and collider. The _State setter rewires the mask and delete
 * buttons: Open loads Builder with this car on a mask tap, SureDelete shows the delete button, a
 * tap there moves to CanDelete, and a further tap removes the car. MSG_ButtonMode switches between
 * SureDelete and Open.
 */
using UnityEngine;

public class PhotoCar : MonoBehaviour {
	public GameObject[] _WheelPrefabs;
	public GameObject[] _TopLightPrefabs;
	public GameObject[] _RocketPrefabs;
	public GameObject[] _SmokePrefabs;
	public GameObject[] _PropPrefabs;
	
	public GameObject _LeftWheel;
	public GameObject _RightWheel;
	public WheelJoint2D _LeftWheelJoint;
	public WheelJoint2D _RightWheelJoint;
	public HingeJoint2D _LeftWheelSpring;
	public HingeJoint2D _RightWheelSpring;
	public GameObject _TopLight;
	public Transform _TopLightPos;
	
	public GameObject _GCenter;
	public GameObject _Body;
	public GameObject _BodyCollider;
	
	public enum State{
		Default,
		Open,
		SureDelete,
		CanDelete,
	};
	private State m_State = State.Default;
	public State _State {
		get{
			return m_State;
		}
		set{
			// Setting the current state again is ignored, so click handlers are not registered
			// twice.
			if(value == m_State){
				return ;
			}
			switch(value){
			case State.Open:
				TweenAlpha.Begin(_Mask, 0.1f, 0f);
				
				// This handler is added with +=, but SureDelete clears the mask's handlers and the
				// handler clears itself after firing. Each return to Open therefore leaves exactly
				// one handler.
				UIEventListener.Get(_Mask).onClick += delegate(GameObject go) {
					App.MgrAudio.MultPlay("delete_confirm",1f,1f);
					App.MgrTool.TweenPress(gameObject, 0.2f, 1.2f);
					
					// The Builder scene's CarModel.Init reads App.MgrData._Car, so this assignment
					// picks which car gets edited.
					App.MgrData._Car = m_CarData;
					App.MgrLevel.Load("Builder", 0.3f, LoadType.LoadingCacheStreamFadeInAsync);	
					UIEventListener.Get(_Mask).onClick = null;
				};
				
				_Delete.SetActive(false);
				break;
			case State.SureDelete:
				TweenAlpha.Begin(_Mask, 0.1f, 1f);
				UIEventListener.Get(_Mask).onClick = null;
				
				UIEventListener.Get(_Delete).onClick = delegate(GameObject go) {
					App.MgrAudio.MultPlay("delete_confirm",1f,1f);
					_State = State.CanDelete;
				};
				_Delete.GetComponent<Renderer>().enabled = true;
				_Delete.SetActive(true);
				break;
			case State.CanDelete:
				_Delete.GetComponent<Renderer>().enabled = false;
				// The button's renderer is hidden, but it stays active and clickable. This tap
				// removes the list entry (this object's parent) from the grid and deletes the
				// stored car.
				UIEventListener.Get(_Delete).onClick = delegate(GameObject go) {
					App.MgrAudio.MultPlay("delete_confirm",1f,1f);
					m_MgrScene._Grid.RemoveItem(transform.parent.gameObject);
					App.MgrData.DeleteCar(m_CarData);
				};
				break;
			}
			m_State = value;
		}
	}
	
	public GameObject _Mask;
	public GameObject _Delete;
	
	private CarData m_CarData;
	private MS_NewCar m_MgrScene;
	
	void Start(){
		// m_State starts as Default, so this always runs the Open branch. That branch does not use
		// m_MgrScene, so assigning it afterwards is enough.
		_State = State.Open;
		m_MgrScene = App.MgrScene as MS_NewCar;
		
		GetComponent<Rigidbody2D>().centerOfMass = _GCenter.transform.localPosition;
		
		// After 1 s, every child Rigidbody2D becomes kinematic and every child Collider2D is
		// disabled, so the car keeps whatever pose it has at that moment.
		App.MgrTool.YieldMethod(1f, delegate() {
			foreach(Rigidbody2D item in GetComponentsInChildren<Rigidbody2D>()){
				item.isKinematic = true;
			}
			
			foreach(Collider2D item in GetComponentsInChildren<Collider2D>()){
				item.enabled = false;
			}
		});
	}
		
	public void Init(CarData data){
		m_CarData = data;
		
		//body
		Texture2D tex = ES2.LoadImage(m_CarData._BodyName);
		// The sprite covers the whole saved image with its pivot at the center.
		_Body.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f,0.5f));
		
		//light
		if(m_CarData._TopLightID >= 0){
			if(_TopLight){
				Destroy(_TopLight);
			}
			
			GameObject light = Instantiate(_TopLightPrefabs[m_CarData._TopLightID]) as GameObject;
			light.transform.parent = _TopLightPos;
			light.transform.localPosition = Vector3.zero;
			light.transform.localScale = Vector3.one;
		}
		
		//左轮
		if(_LeftWheel){
			Destroy(_LeftWheel);
		}
			
		// Both wheels are created at the car's local origin. The wheel and spring joints are then
		// connected to their bodies.
		_LeftWheel = Instantiate(_WheelPrefabs[m_CarData._LeftWheelID]) as GameObject;
		_LeftWheel.transform.parent = transform;
		_LeftWheel.transform.localPosition = Vector3.zero;
		_LeftWheel.transform.localScale = Vector3.one;
			
		_LeftWheelJoint.connectedBody = _LeftWheel.GetComponent<Rigidbody2D>();	
		_LeftWheelSpring.connectedBody = _LeftWheel.GetComponent<Rigidbody2D>();
			
		//消除伸缩运动
		_LeftWheel.GetComponent<Rigidbody2D>().fixedAngle = true;
		
		//右轮
		if(_RightWheel){
			Destroy(_RightWheel);
		}
		_RightWheel = Instantiate(_WheelPrefabs[m_CarData._RightWheelID]) as GameObject;
		_RightWheel.transform.parent = transform;
		_RightWheel.transform.localPosition = Vector3.zero;
		_RightWheel.transform.localScale = Vector3.one;	
			
		_RightWheelJoint.connectedBody = _RightWheel.GetComponent<Rigidbody2D>();	
		_RightWheelSpring.connectedBody = _RightWheel.GetComponent<Rigidbody2D>();		
		
		//消除伸缩运动
		_RightWheel.GetComponent<Rigidbody2D>().fixedAngle = true;
		
		foreach(DecorateData d in m_CarData._Rockets){
			GameObject rocket = Instantiate(_RocketPrefabs[d._ID]) as GameObject;
			rocket.transform.parent = transform;
			rocket.transform.localPosition = d._Pos;
			rocket.transform.localRotation = d._Rot;
			rocket.transform.localScale = Vector3.one;
			
			rocket.GetComponent<SpriteRenderer>().sortingOrder = d._Ord;
			// A rocket's first child is its flame, drawn one sorting order lower so it renders
			// behind. For example, _Ord 5 gives the flame 4.
			GameObject fire = rocket.transform.GetChild(0).gameObject;
			fire.GetComponent<SpriteRenderer>().sortingOrder = d._Ord - 1;
		}
		
		foreach(DecorateData d in m_CarData._Smokes){
			GameObject smoke = Instantiate(_SmokePrefabs[d._ID]) as GameObject;
			smoke.transform.parent = transform;
			smoke.transform.localPosition = d._Pos;
			smoke.transform.localRotation = d._Rot;
			smoke.transform.localScale = Vector3.one;
			
			smoke.GetComponent<SpriteRenderer>().sortingOrder = d._Ord;
		}
		
		foreach(DecorateData d in m_CarData._Props){
			GameObject prop = Instantiate(_PropPrefabs[d._ID]) as GameObject;
			prop.transform.parent = transform;
			prop.transform.localPosition = d._Pos;
			prop.transform.localRotation = d._Rot;
			prop.transform.localScale = Vector3.one;
			
			prop.GetComponent<SpriteRenderer>().sortingOrder = d._Ord;
		}
	}
	
	private void MSG_ButtonMode(bool canDelete){
		if(canDelete){
			_State = State.SureDelete;
		}
		else{
			_State = State.Open;
		}
	}
}
