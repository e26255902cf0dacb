/*
 * Builds the editable car in the builder scene from the car data held in App.MgrData._Car, and
 * lets the player swap parts onto it. Start sets the body's center of mass, caches the scene
 * manager, then runs Init and initDino. Init fills the paint area with a body texture, replaces
 * both wheels and wires them to the wheel and spring joints, and adds the top light, rockets,
 * smokes and props, switching each part to Binding 0.1 s later. BindingLeft, BindingRight and
 * BindingDecorate tween a dragged part into its slot and record its ID. RecWheelDistance and
 * RecDecorateDistance report which slot a dragged part is near.
 */
using UnityEngine;

public class CarModel : MonoBehaviour {
	public WheelJoint2D _LeftWheelJoint;
	public WheelJoint2D _RightWheelJoint;
	
	public Wheel _LeftWheel;
	public Wheel _RightWheel;
	
	public HingeJoint2D _LeftSpring;
	public HingeJoint2D _RightSpring;
	
	public Transform _GCenter;
	public Transform _TopLightPos;
	public Transform _FrontLightPos;
	
	public Decorate _TopLight;
	public Decorate _FrontLight;
	
	public GameObject _TopLightHint;
	public GameObject _FrontLightHint;

	public AreaPaint _AreaPaint;
	
	public GameObject _DinoPrefab;
	
	public GameObject _Rocker;
	
	public GameObject _Body;
	
	private MS_Builder m_MgrScene;
	
	private Animator m_DinoAnim;
	/// <summary>
	/// Time of the last touch, or of Start if there has been none; initDino's idle check compares
	/// against it.
	/// </summary>
	private float m_StopTime;
	
	public enum RecResult {
		None,
		Left,
		Right,
		TopLight,
		FrontLight,
	};
	
	/// <summary>
	/// World-unit radius around a fitted wheel within which a dragged wheel counts as over that
	/// slot.
	/// </summary>
	private float m_RecWheelDistance = 2f;
	/// <summary>
	/// World-unit radius around _TopLightPos within which a dragged top light counts as over that
	/// slot.
	/// </summary>
	private float m_RecTopLightDistance = 1.2f;
	
	/// <summary>
	/// Local position of the spawned dinosaur under _Rocker.
	/// </summary>
	private Vector2 m_DinoPos = new Vector2(-3.54f,-1.58f);
	
	void Start ()
	{
		GetComponent<Rigidbody2D>().centerOfMass = _GCenter.localPosition;

		m_StopTime = Time.time;
		// Must be set before Init, which reads every prefab array from this manager.
		m_MgrScene = App.MgrScene as MS_Builder;
		
		Init ();
		initDino ();
	}
	
	private void initDino (){
		GameObject go =  Instantiate(_DinoPrefab) as GameObject;
		go.transform.parent = _Rocker.transform;
		go.transform.localPosition = m_DinoPos;
		
		m_DinoAnim = go.GetComponent<Animator>();
		m_DinoAnim.SetBool("IsDriving",false);
		
		// The callback receives dur. Once more than 8 s have passed since the last touch and layer
		// 0 is in its Default state, dur above 5 plays Sleep and anything else plays Doubt. While
		// any other animation is playing, the callback does nothing.
		App.MgrTool.RandomMethod(gameObject, delegate(float dur) {
			if(Time.time - m_StopTime > 8f){
				if(! m_DinoAnim.GetCurrentAnimatorStateInfo(0).IsName("Default")){
					return;
				}
				
				if(dur > 5){
					m_DinoAnim.Play("Sleep");
				}
				else{
					m_DinoAnim.Play("Doubt");
				}
			}
			
			return ;
		}, 3f, 7f);
		
		// Dragging over the dinosaur in Paint mode, while the paint area allows painting, plays
		// the AT reaction.
		UIEventListener.Get(go).onDragOver += delegate(GameObject go1) {
			if(m_MgrScene._BuilderMode == BuilderMode.Paint && m_MgrScene._AreaPaint._CanPaint){
				m_DinoAnim.Play("AT");
			}
			
			return ;
		};
		
		// Dragging over the car body in Paint mode stops the color bar's current selection.
		UIEventListener.Get(_Body).onDragOver += delegate(GameObject go1) {
			if(m_MgrScene._BuilderMode == BuilderMode.Paint){
				m_MgrScene._ColorBar.StopSelect ();
			}
			
			return ;
		};
	}
	
	void Update(){
		// Any touch counts as activity and restarts the 8 s idle window.
		if(FingerGestures.Touches.Count > 0){
			m_StopTime = Time.time;
		}
	}
	
	public void BindingAction(){
		// Random.value lies in [0, 1], so Laugh and AO each play about half the time.
		if(Random.value > 0.5f){
			m_DinoAnim.Play("Laugh");
		}
		else{
			m_DinoAnim.Play("AO");
		}
	}
	
	public void EndAction(){
		m_DinoAnim.Play("Laugh");
	}
	
	private void Init (){
		// The pixels go into a new RGBA32 texture, so _PaintTex itself is not the texture handed
		// to SetPaintTexture.
		Texture2D tex = new Texture2D(_AreaPaint._PaintTex.width,_AreaPaint._PaintTex.height, TextureFormat.RGBA32, false);
		
		// An empty body name means no saved paint, so the template pixels are used. Otherwise the
		// image stored under that name is loaded with ES2. SetPixels32 needs that image to have
		// the same pixel count as tex.
		if(string.IsNullOrEmpty(App.MgrData._Car._BodyName))
		{
			tex.SetPixels32(_AreaPaint._PaintTex.GetPixels32());
			tex.Apply();
		}
		else
		{
			Texture2D temp = ES2.LoadImage(App.MgrData._Car._BodyName);
			tex.SetPixels32(temp.GetPixels32());
			tex.Apply();
		}
		
		_AreaPaint.SetPaintTexture(tex);
		
		//左轮
		if(_LeftWheel){
			// Destroy is deferred to the end of the frame, so the old wheel's position can still
			// be read below to place the new one.
			Destroy(_LeftWheel.gameObject);
		}
	
		// The prefab is picked by the saved left wheel ID. The Wheel component may sit on a child,
		// so that child is moved to the old wheel's position, not the prefab root.
		GameObject wheelL = Instantiate(m_MgrScene._WheelPrefabs[App.MgrData._Car._LeftWheelID]) as GameObject;
		wheelL.GetComponentInChildren<Wheel>().transform.position = _LeftWheel.transform.position;
		_LeftWheel = wheelL.GetComponentInChildren<Wheel>();
		
		_LeftWheel._Bottom.SetActive(false);
		
		// Both the wheel joint and the spring hinge must point at the new wheel's body, or the car
		// stays attached to the destroyed one.
		_LeftWheelJoint.connectedBody = _LeftWheel.GetComponent<Rigidbody2D>();
		_LeftSpring.connectedBody = _LeftWheel.GetComponent<Rigidbody2D>();	
		
		// Binding is applied 0.1 s later, the same delay every part below uses.
		App.MgrTool.YieldMethod(0.1f, delegate() {
			_LeftWheel._State = Wheel.State.Binding;
		});
		
		//右轮
		if(_RightWheel){
			Destroy(_RightWheel.gameObject);
		}
		GameObject wheelR = Instantiate(m_MgrScene._WheelPrefabs[App.MgrData._Car._RightWheelID]) as GameObject;
		wheelR.GetComponentInChildren<Wheel>().transform.position = _RightWheel.transform.position;
		_RightWheel = wheelR.GetComponentInChildren<Wheel>();
		
		_RightWheel._Bottom.SetActive(false);
		
		
		_RightWheelJoint.connectedBody = _RightWheel.GetComponent<Rigidbody2D>();
		_RightSpring.connectedBody = _RightWheel.GetComponent<Rigidbody2D>();	
		
		App.MgrTool.YieldMethod(0.1f, delegate() {
			_RightWheel._State = Wheel.State.Binding;
		});
		
		//灯光
		if(App.MgrData._Car._TopLightID >= 0){
			if(_TopLight){
				Destroy(_TopLight.gameObject);
			}
	
			GameObject light = Instantiate(m_MgrScene._TopLightsPrefabs[App.MgrData._Car._TopLightID]) as GameObject;
			light.transform.parent = _TopLightPos;
			light.transform.localPosition = Vector3.zero;
			light.transform.localScale = Vector3.one;
			_TopLight = light.GetComponent<Decorate>();
			App.MgrTool.YieldMethod(0.1f, delegate() {
				_TopLight._State = Decorate.State.Binding;
			});
		}
		
		// Each DecorateData entry supplies the prefab index, local position, rotation and sorting
		// order. Builder copies are shown at 0.9 scale.
		for(int i=0;i<App.MgrData._Car._Rockets.Count;i++){
			DecorateData d = App.MgrData._Car._Rockets[i];
			GameObject rocket = Instantiate(m_MgrScene._RocketsPrefabs[d._ID]) as GameObject;
			rocket.transform.parent = transform;
			rocket.transform.localPosition = d._Pos;
			rocket.transform.localRotation = d._Rot;
			rocket.transform.localScale = Vector3.one * 0.9f;
			rocket.GetComponent<SpriteRenderer>().sortingOrder = d._Ord;
			// rocket is declared inside the loop body, so each deferred call binds its own
			// instance rather than the last one created.
			App.MgrTool.YieldMethod(0.1f, delegate() {
				rocket.GetComponent<Decorate>()._State = Decorate.State.Binding;
			});
		}
		
		for(int i=0;i<App.MgrData._Car._Smokes.Count;i++){
			DecorateData d = App.MgrData._Car._Smokes[i];
			GameObject smoke = Instantiate(m_MgrScene._SmokesPrefabs[d._ID]) as GameObject;
			smoke.transform.parent = transform;
			smoke.transform.localPosition = d._Pos;
			smoke.transform.localRotation = d._Rot;
			smoke.transform.localScale = Vector3.one * 0.9f;
			smoke.GetComponent<SpriteRenderer>().sortingOrder = d._Ord;
			App.MgrTool.YieldMethod(0.1f, delegate() {
				smoke.GetComponent<Decorate>()._State = Decorate.State.Binding;
			});
		}
		
		for(int i=0;i<App.MgrData._Car._Props.Count;i++){
			DecorateData d = App.MgrData._Car._Props[i];
			GameObject prop = Instantiate(m_MgrScene._PropsPrefabs[d._ID]) as GameObject;
			prop.transform.parent = transform;
			prop.transform.localPosition = d._Pos;
			prop.transform.localRotation = d._Rot;
			prop.transform.localScale = Vector3.one * 0.9f;
			prop.GetComponent<SpriteRenderer>().sortingOrder = d._Ord;
			App.MgrTool.YieldMethod(0.1f, delegate() {
				prop.GetComponent<Decorate>()._State = Decorate.State.Binding;
			});
		}		
		
		// The fade-in starts only after every part has been created.
		FadeScene.FadeIn();
	}
	
	/// <summary>
	/// The new wheel is marked PreBinding and tweened to the current left wheel over 0.3 s. After
	/// that delay, both joints switch to it, the old wheel is set to Destroy, and the new wheel
	/// becomes _LeftWheel. The ID is saved immediately, before the delayed swap.
	/// </summary>
	public void BindingLeft(Wheel wheel){
		wheel._State = Wheel.State.PreBinding;
		iTween.MoveTo(wheel.gameObject, _LeftWheel.transform.position, 0.3f);
		
		App.MgrTool.YieldMethod(0.3f, delegate() {
			_LeftWheelJoint.connectedBody = wheel.GetComponent<Rigidbody2D>();
			_LeftSpring.connectedBody = wheel.GetComponent<Rigidbody2D>();	
			
			_LeftWheel._State = Wheel.State.Destroy;
			_LeftWheel = wheel;
			_LeftWheel._State = Wheel.State.Binding;
		});
			
		App.MgrData._Car._LeftWheelID = wheel._ID;
	}
	
	/// <summary>
	/// Mirrors BindingLeft for the right slot and its joints.
	/// </summary>
	public void BindingRight(Wheel wheel){
		wheel._State = Wheel.State.PreBinding;
		iTween.MoveTo(wheel.gameObject, _RightWheel.transform.position, 0.3f);
		
		App.MgrTool.YieldMethod(0.3f, delegate() {
			_RightWheelJoint.connectedBody = wheel.GetComponent<Rigidbody2D>();
			_RightSpring.connectedBody = wheel.GetComponent<Rigidbody2D>();	
			
			_RightWheel._State = Wheel.State.Destroy;
			_RightWheel = wheel;
			_RightWheel._State = Wheel.State.Binding;
		});
		
		App.MgrData._Car._RightWheelID = wheel._ID;
	}
	
	/// <summary>
	/// Only Toplight is handled, and other types are ignored. The light is tweened to the slot's
	/// position and to the car model's rotation. Unlike the wheels, its ID is recorded only when
	/// the 0.3 s swap finishes.
	/// </summary>
	public void BindingDecorate(Decorate decorate){
		switch(decorate._Type){
		case Decorate.Type.Toplight:
			decorate._State = Decorate.State.PreBinding;
			iTween.MoveTo(decorate.gameObject, _TopLightPos.position, 0.3f);
			iTween.RotateTo(decorate.gameObject, m_MgrScene._CarModel.transform.rotation.eulerAngles, 0.3f);
			
			App.MgrTool.YieldMethod(0.3f, delegate() {
				if(_TopLight){
					_TopLight._State = Decorate.State.Destroy;
				}
					
				_TopLight = decorate;
				_TopLight.transform.parent = _TopLightPos;
				_TopLight._State = Decorate.State.Binding;
			
				App.MgrData._Car._TopLightID = decorate._ID;
			});
			break;
		}
	}
	
	/// <summary>
	/// The left slot is checked first, so a wheel within 2 units of both slots returns Left. For
	/// example, left 1.5 and right 0.5 gives Left. The slot's current wheel is set to Disappear,
	/// and only when neither slot is near are both restored to Appear.
	/// </summary>
	public RecResult RecWheelDistance(Transform go)
	{
		float leftDistance = Vector3.Distance(go.position, _LeftWheel.transform.position);
		float rightDistance = Vector3.Distance(go.position, _RightWheel.transform.position);

		if(leftDistance < m_RecWheelDistance){
			_LeftWheel._AppearState = Wheel.AppearState.Disappear;
			return RecResult.Left;
		}
		else if(rightDistance < m_RecWheelDistance){
			_RightWheel._AppearState = Wheel.AppearState.Disappear;
			return RecResult.Right;
		}
		
		_LeftWheel._AppearState = Wheel.AppearState.Appear;
		_RightWheel._AppearState = Wheel.AppearState.Appear;
		
		return RecResult.None;
	}
		
	/// <summary>
	/// Only Toplight is checked, against a 1.2-unit radius. Every other type returns None without
	/// touching any appear state.
	/// </summary>
	public RecResult RecDecorateDistance(Decorate decorate){
		float distance;
		switch(decorate._Type){
		case Decorate.Type.Toplight:
			distance = Vector3.Distance(decorate.transform.position, _TopLightPos.position);
			
			if(distance < m_RecTopLightDistance){
				if(_TopLight){
					_TopLight._AppearState = Decorate.AppearState.Disappear;
				}
				return RecResult.TopLight;
			}
			
			if(_TopLight){
				_TopLight._AppearState = Decorate.AppearState.Appear;
			}
			return RecResult.None;
		}
		
		return RecResult.None;
	}
}
