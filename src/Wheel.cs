/*
 * A draggable wheel moves through a state machine on touch. It is pressed out of its slot, dragged
 * out, and released either onto the car model, which binds it to a left or right side, or into
 * empty space, where it falls. The `_State` setter runs each transition's side effects, such as
 * tweens, sorting order, physics, audio and slot refill. Input handlers stop working once the
 * wheel is binding, bound, dropping or destroyed.
 */
using UnityEngine;

public class Wheel : DragObject
{
    public enum AppearState
    {
        Appear,
        Disappear,
    }
    public enum State
    {
        Carry,
        PreDrag,
        Drag,
        Drop,
        PreBinding,
        Binding,
        Destroy,
    }

    public AppearState _AppearState
    {
        get { return m_AppearState; }
        set
        {
            // Setting the same value again returns early, so a running fade is not restarted.
            if (value == m_AppearState) return;
            switch (value)
            {
                case AppearState.Appear:
                    // Stopping the running tween first keeps an earlier fade from fighting the new
                    // one.
                    iTween.Stop(gameObject);
                    iTween.FadeTo(gameObject, 1f, 0.3f);
                    break;
                case AppearState.Disappear:
                    iTween.Stop(gameObject);
                    iTween.FadeTo(gameObject, 0f, 0.3f);
                    break;
            }
            m_AppearState = value;
        }
    }
    private AppearState m_AppearState;
    [SerializeField]
    private State m_State;
    public State _State
    {
        get { return m_State; }
        set
        {
            // The field is updated only after the switch, so each case can still read the previous
            // state.
            if (value == m_State) return;

            switch (value)
            {
                case State.Carry:
                    // Sends the wheel back to the slot position taken in Start, then undoes the
                    // +10 sorting raise from PreDrag once the 0.3 second tween ends.
                    TweenPosition.Begin(gameObject, 0.3f, m_StartLocalPos);
                    App.MgrTool.YieldMethod(0.3f, () =>
                    {
                        SpriteRenderer s = GetComponent<SpriteRenderer>();
                        s.sortingOrder -= 10;

                        // The lock's sorting order is set to a fixed 90 rather than lowered by 10.
                        if (_Lock)
                            _Lock.GetComponent<SpriteRenderer>().sortingOrder = 90;
                    });
                    break;
                case State.Binding:
                    Unlock();

                    // The previous state is still stored here, so the confirm sound is skipped
                    // when binding straight from Carry.
                    if (m_State != State.Carry)
                        App.MgrAudio.MultPlay("confirm_studio", 1f, 1f);
                    // The wheel becomes a solid, physics-driven body and a child of the car model,
                    // so it moves with the car.
                    collider2D.isTrigger = false;
                    rigidbody2D.isKinematic = false;
                    m_Transform.parent = m_MgrScene._CarModel.transform;
                    GetComponent<SpriteRenderer>().sortingOrder = 76;

                    m_MgrScene._CarModel.BindingAction();
                    break;
                case State.PreDrag:
                    App.MgrAudio.MultPlay("factory_press", 1f, 1f);
                    Destroy(GetComponent<TweenPosition>());
                    m_Sprite.sortingOrder += 10;

                    if (_Lock)
                        _Lock.GetComponent<SpriteRenderer>().sortingOrder += 10;
                    break;
                case State.Drag:
                    // Slides the slot bottom 2 units down. After 0.3 seconds it spawns a new wheel
                    // from prefab `_ID`, 5 units below its slot, and tweens it up to refill the
                    // slot.
                    TweenPosition.Begin(_Bottom, 0.5f, new Vector3(_Bottom.transform.localPosition.x, _Bottom.transform.localPosition.y - 2f, 0));
                    App.MgrTool.YieldMethod(0.3f, () =>
                    {
                        GameObject g = Instantiate(m_MgrScene._WheelPrefabs[_ID]) as GameObject;
                        g.transform.parent = m_MgrScene._WheelPoses[_ID];
                        g.transform.localPosition = new Vector3(0f, -5f, 0f);

                        TweenPosition.Begin(g, 0.5f, Vector3.zero);
                    });
                    break;
                case State.Drop:
                    rigidbody2D.isKinematic = false;
                    rigidbody2D.gravityScale = 9.8f;
                    // Removes the slot holder two seconds later, and this wheel with it as its
                    // child.
                    Destroy(m_Transform.parent.gameObject, 2f);
                    break;
                case State.Destroy:
                    if (m_StartParent)
                        Destroy(m_StartParent);
                    Destroy(gameObject);
                    break;
            }
            m_State = value;
        }
    }

    private Vector3 m_StartLocalPos;

    private MS_Builder m_MgrScene;
    private GameObject m_StartParent;
    private SpriteRenderer m_Sprite;
    /// <summary>
    /// Distance in local units the wheel must travel from its start before PreDrag becomes Drag.
    /// </summary>
    private float m_PreDragDistance = 2;

    void Start()
    {
        m_StartLocalPos = m_Transform.localPosition;
        // The slot parent is recorded only for wheels that start in their slot, so that Destroy
        // can remove it.
        if (_State == State.Carry)
            m_StartParent = m_Transform.parent.gameObject;
        m_MgrScene = App.MgrScene as MS_Builder;
        m_Sprite = GetComponent<SpriteRenderer>();

        if (App.MgrUnlock.CheckUnlock())
            Unlock();
    }

    protected override void OnPress(bool isDown)
    {
        // Wheels that are binding, bound, falling or destroyed ignore touches.
        if (_State == State.Binding || _State == State.PreBinding || _State == State.Drop || _State == State.Destroy)
            return;

        base.OnPress(isDown);

        if (!isDown)
        {
            // On release, the car model decides from the wheel's position which side it fits, if
            // any.
            switch (m_MgrScene._CarModel.RecWheelDistance(m_Transform))
            {
                case CarModel.RecResult.None:
                    // A wheel let go before it left the pre-drag range returns to its slot, and
                    // one that was dragged out falls.
                    if (_State == State.PreDrag)
                        _State = State.Carry;
                    else
                        _State = State.Drop;
                    break;
                case CarModel.RecResult.Left:
                    // Free wheels bind at once. Others go through the unlock check, whose fallback
                    // drops this wheel and fades the car's existing wheel back in.
                    if (_IsFree)
                    {
                        m_MgrScene._CarModel.BindingLeft(this);
                    }
                    else if(App.MgrUnlock.CheckUnlock(() => m_MgrScene._CarModel.BindingLeft(this), () =>
                    {
                        _State = State.Drop;
                        m_MgrScene._CarModel._LeftWheel._AppearState = AppearState.Appear;
                    }))
                        m_MgrScene._CarModel.BindingLeft(this);
                    break;
                case CarModel.RecResult.Right:
                    if (_IsFree)
                    {
                        m_MgrScene._CarModel.BindingRight(this);
                    }
                    else if(App.MgrUnlock.CheckUnlock(() => m_MgrScene._CarModel.BindingRight(this), () =>
                    {
                        _State = State.Drop;
                        m_MgrScene._CarModel._RightWheel._AppearState = AppearState.Appear;
                    }))
                        m_MgrScene._CarModel.BindingRight(this);
                    break;
            }
        }
        else
        {
            // A press starts PreDrag, which raises the wheel's draw order above its neighbours.
            _State = State.PreDrag;
        }
    }

    protected override void OnDrag(Vector2 delta)
    {
        if (_State == State.Binding || _State == State.PreBinding || _State == State.Drop || _State == State.Destroy)
            return;
        base.OnDrag(delta);

        m_MgrScene._CarModel.RecWheelDistance(m_Transform);

        // For example, a move from (0,0) to (1.5,1.5) is about 2.12 units, which is more than 2,
        // so the wheel enters Drag.
        if (_State == State.PreDrag && Vector3.Distance(m_Transform.localPosition, m_StartLocalPos) > m_PreDragDistance)
        {
            _State = State.Drag;
        }
    }

    public GameObject _Bottom;
    public int _ID;
    public bool _IsFree;
    public GameObject _Lock;

    /// <summary>
    /// Free wheels have no lock. Other wheels show the lock icon and are tinted grey, and Unlock
    /// reverses both.
    /// </summary>
    public void Lock()
    {
        if (_IsFree)
            return;
        _Lock.SetActive(true);
        GetComponent<SpriteRenderer>().color = Color.gray;
    }

    public void Unlock()
    {
        if (_IsFree)
            return;
        _Lock.SetActive(false);
        GetComponent<SpriteRenderer>().color = Color.white;
    }
}
