/*
 * A draggable car decoration driven by a state property whose setter runs each transition's side
 * effects before storing the new state. It starts in Carry under its original parent, and a press
 * makes it PreDrag. Moving over 2 units makes it Drag. Release then binds it to the car, snaps it
 * to the car edge through PreBinding, or drops it under gravity until it is destroyed; releasing
 * from PreDrag returns it to Carry. Rocket, Smoke and prop use their own trigger areas, while
 * other types defer to the car model.
 */
using UnityEngine;
/// <summary>
/// Decorate button.
/// </summary>
public class Decorate : DragObject {
    
    public enum Type {
		Rocket,
		Smoke,
		prop,
		Toplight,
    }
	
    public enum State {
		Carry,
		PreDrag,
		Drag,
		Drop,
		PreBinding,
		Binding,
		Destroy,
    }
    public enum AppearState {
		Appear,
		Disappear
    }
    public Type _Type;
    [SerializeField]
    private State m_State = State.Carry;
    public State _State {
        get {
            return m_State;
        }
        set {
            // Setting the same state does nothing. While the switch runs, m_State still holds the
            // previous state, which the Drag and Binding cases check.
            if (value == m_State) {
                return;
            }
            switch (value) {
                case State.Carry:
                m_Transform.parent = m_StartParent;
				TweenPosition.Begin(gameObject,0.3f,m_StartLocalPos);
				// After the 0.3 second return tween it drops back 10 sorting orders and sets the
				// lock icon to 90.
				App.MgrTool.YieldMethod(0.3f,()=>{
					m_Sprite.sortingOrder-=10;
					if(_Lock) {
						_Lock.GetComponent<SpriteRenderer>().sortingOrder = 90;
					}
				});
                break;
                case State.PreDrag:
				App.MgrAudio.MultPlay ("factory_press",1,1);
                m_Transform.parent = null;
				// Removing the tween component stops any Carry return tween still moving it.
				Destroy(GetComponent<TweenPosition>());
                m_Sprite.sortingOrder+=10;
				if(_Lock) {
					_Lock.GetComponent<SpriteRenderer>().sortingOrder += 10;
				}
                break;
                case State.Drag:
                if (!rigidbody2D) {
                    var body = gameObject.AddComponent<Rigidbody2D>();
                    body.isKinematic = true;
                }
                // Coming from PreDrag, the item has just left the palette, so the scene creates a
                // replacement. Otherwise a bound item is pulled off again: painting pauses and a
                // rocket's animated child shrinks to zero width.
                if (m_State == State.PreDrag) {
                    m_MgrScene.CreateNextDecorate(this);
                }else {
                    m_MgrScene._AreaPaint.Pause();
                    if (_Type == Type.Rocket) {
                        var go = GetComponentInChildren<Animator>().gameObject;
                        TweenScale.Begin(go,0.5f,new Vector3(0,1,1));
                    }
                }
                break;
                case State.PreBinding:
                    if (_Type == Type.Rocket ||_Type == Type.prop || _Type == Type.Smoke) {
                        MagBinding();
                    }
                    break;
			case State.Binding:
				// A locked item asks the unlock manager. If that refuses for now, the setter
				// returns without changing state, and the callbacks later retry Binding or fall to
				// Drop.
				if(!_IsFree) {
					if(App.MgrUnlock.CheckUnlock(()=>{
						_State = State.Binding;
					},()=>{
						_State = State.Drop;
					})) {
						
					} else {
						return;
					}
					
				}
				Destroy(rigidbody2D);
				// The confirm sound plays unless the item arrives straight from Carry.
				if(m_State!=State.Carry) {
					App.MgrAudio.MultPlay ("confirm_studio",1,1);
				}
				// Attachable types become children of the car model at 0.9 scale and are marked as
				// over the car body. Other types only get sorting order 34.
				if(_Type == Type.Rocket ||_Type == Type.prop ||_Type == Type.Smoke) {
					m_RecPosOverCarBody = true;
					m_RecRangeOverCarBody = true;
					m_Transform.parent = m_MgrScene._CarModel.transform;
					TweenScale.Begin(gameObject,0.15f,Vector3.one*0.9f);
				}else {
					m_Sprite.sortingOrder = 34;
				}
				if (_Type == Type.Rocket) {
					var go = GetComponentInChildren<Animator>().gameObject;
					// The rocket's animated child regrows from zero width to full size over 0.5
					// seconds.
					go.transform.localScale = new Vector3(0,1,1);
					TweenScale.Begin(go,0.5f,Vector3.one);
				}
				
				m_MgrScene.BindingDecorate(this);
                break;
                case State.Drop:
                // Drop turns the kinematic body added in Drag into a falling one with gravity
                // scale 5. One second later it moves to Destroy.
                rigidbody2D.isKinematic = false;
                rigidbody2D.gravityScale = 5;
                App.MgrTool.YieldMethod(1,()=>{
					_State = State.Destroy;
				});
                break;
                case State.Destroy:
                m_MgrScene.DestroyDecorate(this);
                Destroy(gameObject);
                break;
            }
            m_State = value;
        }
    }
    private AppearState m_AppearState = AppearState.Appear;
    public AppearState _AppearState {
        get {
            return m_AppearState;
        }
        set {
            if (value == m_AppearState) {
                return;
            }
            // Both states stop running iTween animations and fade to opaque or transparent over
            // 0.3 seconds.
            switch (value) {
                case AppearState.Appear:
                iTween.Stop(gameObject);
                iTween.FadeTo(gameObject, 1, 0.3f);
                break;
                case AppearState.Disappear:
                iTween.Stop(gameObject);
                iTween.FadeTo(gameObject, 0, 0.3f);
                break;
            }
            m_AppearState = value;
        }
    }
    public GameObject _RecPos;
    public GameObject _RecRange;
    /// <summary>
    ///Mask, 碰撞层
    /// </summary>
    public LayerMask _LayerMask;
    public int _ID;
    public bool _IsFree;
    public GameObject _Lock;
    /// <summary>
    /// Distance, in the start parent's local units, the item must move in PreDrag before it counts
    /// as Drag.
    /// </summary>
    private float m_PreDragDistance = 2;
    private Vector3 m_StartLocalPos;
    private float m_MaxRayLength = 100;
    void Start () {
        // No rigidbody exists while carried; the Drag transition adds a kinematic one.
        Destroy(rigidbody2D);
        m_StartLocalPos = m_Transform.localPosition;
        m_MgrScene = App.MgrScene as MS_Builder;
		m_Sprite = GetComponent<SpriteRenderer>();
		m_StartParent = m_Transform.parent;
		if(App.MgrUnlock.CheckUnlock()) {
			Unlock();
		} else {
			Lock();
		}
        if (_Type == Type.Rocket ||_Type == Type.prop || _Type == Type.Smoke) {
            // These handlers track whether the _RecPos point and the wider _RecRange area overlap
            // an object named "CarBody". Release uses both flags to choose Binding, PreBinding or
            // Drop.
            Collider2DEvent.Get(_RecPos).Event_TriggerEnter2D += (go,other)=>{
                if (other.gameObject.name == "CarBody") {
                    m_RecPosOverCarBody = true;
                }
            };
            Collider2DEvent.Get(_RecPos).Event_TriggerExit2D += (go,other)=>{
                if (other.gameObject.name == "CarBody") {
                    m_RecPosOverCarBody = false;
                }
            };
            Collider2DEvent.Get(_RecRange).Event_TriggerEnter2D += (go,other)=>{
                if (other.gameObject.name == "CarBody") {
                    m_RecRangeOverCarBody = true;
                }
            };
            Collider2DEvent.Get(_RecRange).Event_TriggerExit2D += (go,other)=>{
                if (other.gameObject.name == "CarBody") {
                    m_RecRangeOverCarBody = false;
                }
            };
        }
    }
    void IgnoreCollider2s() {
      
    }
    /// <summary>
    /// 进入吸附区域，表示有东西吸附。
    /// 需要判断方向，发射至少4个射线，如果东西中心超出车前部边缘，则吸附在边缘
    /// </summary>
    void MagBinding() {
        // Eight rays go out from _RecPos on _LayerMask, four along the axes and four diagonal, and
        // the nearest hit wins.
        var rays = new RaycastHit2D[8];

        rays[0] = Physics2D.Raycast(_RecPos.transform.position, new Vector2(1,0), m_MaxRayLength,_LayerMask);
        rays[1] = Physics2D.Raycast(_RecPos.transform.position, new Vector2(-1,0), m_MaxRayLength,_LayerMask);
        rays[2] = Physics2D.Raycast(_RecPos.transform.position, new Vector2(0,1), m_MaxRayLength,_LayerMask);
        rays[3] = Physics2D.Raycast(_RecPos.transform.position, new Vector2(0,-1), m_MaxRayLength,_LayerMask);
        rays[4] = Physics2D.Raycast(_RecPos.transform.position, new Vector2(1,1), m_MaxRayLength,_LayerMask);
        rays[5] = Physics2D.Raycast(_RecPos.transform.position, new Vector2(-1,1), m_MaxRayLength,_LayerMask);
        rays[6] = Physics2D.Raycast(_RecPos.transform.position, new Vector2(1,-1), m_MaxRayLength,_LayerMask);
        rays[7] = Physics2D.Raycast(_RecPos.transform.position, new Vector2(-1,-1), m_MaxRayLength,_LayerMask);
        var rayHitPoint = Vector3.zero;
        var minLength = m_MaxRayLength;
        foreach (var ray in rays) {
            if (ray) {
                if (ray.distance < minLength) {
                    minLength = ray.distance;
                    rayHitPoint = ray.point;
                }
            }
        }
        // The offset to the hit, lengthened by 0.1, is applied to the item's own position. E.g.
        // _RecPos (0,0), item (0,-1) and hit (2,0) give target (2.1,-1).
        var direction = rayHitPoint - _RecPos.transform.position;
        direction += direction.normalized*0.1f;
        rayHitPoint = direction+ m_Transform.position;
        iTween.MoveTo(gameObject,rayHitPoint,0.3f);
		
        TweenScale.Begin(gameObject,0.3f,Vector3.one*0.9f);
        App.MgrTool.YieldMethod(0.3f,()=>{
            _State = State.Binding;
        });
    }
    bool m_RecPosOverCarBody;
    bool m_RecRangeOverCarBody;
    MS_Builder m_MgrScene;
    SpriteRenderer m_Sprite;
    Transform m_StartParent;
    protected override void OnPress(bool isDown) {
        if (_State == State.Drop ||_State == State.PreBinding) {
            return;
        }
        if (isDown) {
			if(_Type == Type.Toplight) {
				m_MgrScene._CarModel._TopLightHint.SetActive(true);
			}
            // Pressing a palette item starts PreDrag. Pressing a bound item lifts it to Drag and
            // raises it 50 sorting orders. It also restores full scale, or for Toplight clears the
            // car's top light.
            if (m_State == State.Carry) {
                _State = State.PreDrag;
            }else if (_State == State.Binding) {
				if(_Type!=Type.Toplight) {
					TweenScale.Begin(gameObject,0.15f,Vector3.one);
				} else {
					m_MgrScene._CarModel._TopLight = null;
				}
                m_Sprite.sortingOrder+=50;
                _State = State.Drag;
            }
        }else {
			m_MgrScene._AreaPaint.Resume();
			if(_Type == Type.Toplight) {
				m_MgrScene._CarModel._TopLightHint.SetActive(false);
			}
        }
        base.OnPress(isDown);
        if (!isDown) {
            if (_State == State.Drag) {
				if (_Type == Type.Rocket ||_Type == Type.Smoke ||_Type == Type.prop) {
					// If the point is over the car, the item binds directly. If only the range is
					// over the car, it snaps to the edge. If neither is, it drops.
					if (m_RecPosOverCarBody) {
						_State = State.Binding;
					}else if(m_RecRangeOverCarBody) {
						_State = State.PreBinding;
					} else {
						_State = State.Drop;
					}
				}else {
					// Other types ask the car model. None drops the item, both light results bind
					// it to the car model, and other results change nothing here.
					switch(m_MgrScene._CarModel.RecDecorateDistance(this)) {
						case CarModel.RecResult.None:
							_State = State.Drop;
							break;
						case CarModel.RecResult.TopLight:
						case CarModel.RecResult.FrontLight:
							m_MgrScene._CarModel.BindingDecorate(this);
							break;
					}
				}
                
            }else if (_State == State.PreDrag) {
                // Releasing before the drag threshold returns the item to the palette.
                _State = State.Carry;
            }
        }
    }
    
    protected override void OnDrag(Vector2 delta) {
        if (_State == State.PreBinding ||_State == State.Drop ||_State == State.Destroy) {
            return;
        }
        base.OnDrag(delta);
		m_MgrScene._CarModel.RecDecorateDistance(this);
        if (_State == State.PreDrag) {
            // E.g. starting at local (0,0,0) and reaching (1.5,1.5,0) is about 2.12 away, past the
            // threshold of 2, so Drag begins.
            if (Vector3.Distance(m_StartParent.InverseTransformPoint(m_Transform.position), m_StartLocalPos) >m_PreDragDistance) {
                _State = State.Drag;
            }
        }
    }

	/// <summary>
	/// Locked items show the lock icon and a gray tint, and Unlock reverses both. Free items ignore
	/// both calls.
	/// </summary>
	public void Lock () {
		if (_IsFree) {
			return;
		}
		_Lock.SetActive(true);
		m_Sprite.color = Color.gray;
	}
	
	public void Unlock () {
		if (_IsFree) {
			return;
		}
		_Lock.SetActive(false);
		m_Sprite.color = Color.white;
	}
}
