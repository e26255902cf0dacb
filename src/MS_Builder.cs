/*
 * Runs a car-building scene where a conveyor carrier moves between four editing modes (Paint,
 * Wheel, Paster, Decorate) and then leaves for another level. Setting _BuilderMode plays that
 * mode's button tweens and calls CarryMove, which slides the carrier and its parallax layers.
 * OnCarryMoveEnd turns colliders back on and re-registers the mode buttons, whose handlers clear
 * themselves after one click. Decorations come from four queues of prefab ids, seeded from the
 * prefab arrays minus the ids already saved on the car. CreateNextDecorate spawns the head of a
 * queue into a tray slot, bound decorations are sorted by height for drawing, and everything is
 * written to App.MgrData before a level load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MS_Builder : MgrScene
{
    [SerializeField]
    private BuilderMode m_BuilderMode;
    public BuilderMode _BuilderMode
    {
        get { return m_BuilderMode; }
        // The setter returns at once if the mode is unchanged, so a transition's tweens and
        // carrier move never run twice. The backing field is updated only after the case for the
        // new mode has run.
        set
        {
            if (value == m_BuilderMode)
            {
                return;
            }
            switch (value)
            {
                case BuilderMode.Paint:
                    _PaintDrag.RePos();
                    // Reselects the last chosen brush when coming back to Paint; before any brush
                    // has been chosen, the first button is used.
                    if (_CurrentBrush)
                    {
                        _CurrentBrush.SelectBrush();
                    }
                    else
                    {
                        _BrushButtons[0].SelectBrush();
                    }
                    // Paint is the leftmost mode, so the left button fades out and its collider is
                    // turned off, which makes it unclickable rather than just invisible.
                    TweenAlpha.Begin(_LeftModeButton, 0.5f, 0f);
                    _LeftModeButton.collider2D.enabled = false;

                    // The target is the carrier position minus this mode's center plus a fixed
                    // drop of 5.8. For example, a carrier at (10,0,0) and a center at (4,1,0) give
                    // (6,-6.8,0).
                    Vector3 pos0 = _Carry.transform.position - _ModeCenters[0].position + new Vector3(0, -5.8f, 0);
                    CarryMove(pos0);
                    break;
                case BuilderMode.Wheel:
                    // Leaving Paint sets the paint area's draw mode to Stop. Wheel can be entered
                    // from Paint or from Paster, so the left button is always shown again here.
                    _AreaPaint._DrawMode = DrawMode.Stop;
                    TweenAlpha.Begin(_LeftModeButton, 0.5f, 1f);
                    _LeftModeButton.collider2D.enabled = true;

                    Vector3 pos1 = _Carry.transform.position - _ModeCenters[1].position + new Vector3(0, -5.8f, 0);
                    CarryMove(pos1);
                    break;
                case BuilderMode.Paster:
                    // The right button is shown again because Paster can be entered back from
                    // Decorate, where it was hidden.
                    TweenAlpha.Begin(_RightModeButton, 0.5f, 1f);
                    _RightModeButton.collider2D.enabled = true;

                    TweenPosition.Begin(_NextLevel, 0.5f, new Vector2(-1.5f, 6.6f));
                    // The 0.5 s delay makes the shrink to half size start after the 0.5 s move to
                    // (-1.5, 6.6) has finished.
                    TweenScale.Begin(_NextLevel, 0.5f, Vector3.one * 0.5f).delay = 0.5f;

                    Vector3 pos2 = _Carry.transform.position - _ModeCenters[2].position + new Vector3(0, -5.8f, 0);
                    CarryMove(pos2);
                    break;
                case BuilderMode.Decorate:
                    // Decorate is the rightmost mode, so the right button is hidden and made
                    // unclickable, and the next-level button moves to (-1.5, 0) and grows back to
                    // full size.
                    TweenAlpha.Begin(_RightModeButton, 0.5f, 0f);
                    _RightModeButton.collider2D.enabled = false;

                    TweenPosition.Begin(_NextLevel, 0.5f, new Vector2(-1.5f, 0f));
                    TweenScale.Begin(_NextLevel, 0.5f, Vector3.one).delay = 0.5f;

                    Vector3 pos3 = _Carry.transform.position - _ModeCenters[3].position + new Vector3(0, -5.8f, 0);
                    CarryMove(pos3);
                    break;
                case BuilderMode.End:
                    _CarModel.EndAction();
                    // Euler z is read in [0, 360) and mapped to (-180, 180]. For example, a tilt
                    // of 350 is stored as -10, and 30 stays 30.
                    App.MgrData._Incline = _CarModel.transform.rotation.eulerAngles.z;
                    if (App.MgrData._Incline > 180)
                    {
                        App.MgrData._Incline -= 360;
                    }
                    // SaveCar is subscribed to the level manager's before-load event in OnEnable.
                    App.MgrLevel.Load("SelectExp", 0.5f, LoadType.LoadingCacheStreamFadeAsync);
                    break;
            }
            m_BuilderMode = value;
        }
    }

    public CarModel _CarModel;
    /// <summary>
    /// The indices follow mode order: 0 Paint, 1 Wheel, 2 Paster, 3 Decorate.
    /// </summary>
    public Transform[] _ModeCenters;

    public GameObject _LeftModeButton;
    public GameObject _RightModeButton;
    public GameObject _Carry;
    public GameObject _Wall;
    public GameObject _BG1;
    public GameObject _BG2;
    public GameObject _Wheel;
    public GameObject _Light;
    public GameObject _NextLevel;

    public DragRangeObject _PaintDrag;
    [HideInInspector]
    public BrushButton _CurrentBrush;
    public ColorBar _ColorBar;
    public AreaPaint _AreaPaint;
    public BrushButton[] _BrushButtons;

    /// <summary>
    /// Ids held in the decoration queues are indices into the matching prefab arrays below.
    /// </summary>
    public Transform[] _WheelPoses;
    public GameObject[] _WheelPrefabs;
    /// <summary>
    /// These are tray slots: 0 rocket, 1 smoke, 2 prop, 3 top light. Spawned decorations are
    /// parented to them, and they are tweened down and up when a decoration is swapped.
    /// </summary>
    public Transform[] _DecoratePoses;
    public GameObject[] _CarModelsPrefabs;
    public GameObject[] _RocketsPrefabs;
    public GameObject[] _SmokesPrefabs;
    public GameObject[] _PropsPrefabs;
    public GameObject[] _TopLightsPrefabs;

    /// <summary>
    /// CarryMove fills this array and disables the entries, and OnCarryMoveEnd enables them again.
    /// </summary>
    private Collider2D[] m_CarryColliders;
    private Transform[] m_Wheels;
    private bool m_CanWheelRot;
    /// <summary>
    /// Each queue holds the ids still available for one decoration type. The head is the next id to
    /// show, and an id that has been shown is moved to the back.
    /// </summary>
    private List<int> m_RocketsList = new List<int>();
    private List<int> m_SmokesList = new List<int>();
    private List<int> m_PropsList = new List<int>();
    private List<int> m_TopLightList = new List<int>();
    /// <summary>
    /// These are the rocket, smoke and prop decorations attached to the car. They are kept sorted
    /// by height, and this list is what gets saved.
    /// </summary>
    private List<Decorate> m_BindingDecorates = new List<Decorate>();
    /// <summary>
    /// This is the sign of the wheel spin: -1 while the carrier moves right, 1 otherwise.
    /// </summary>
    private int m_WheelRotDir = 1;
    /// <summary>
    /// The sorting order given to the first bound decoration after sorting; each later one gets one
    /// more.
    /// </summary>
    private int m_MinSpriteOrder = 35;

    void OnEnable()
    {
        // OnEnable runs before Start, so _CarModel and _AreaPaint are replaced with the ones in
        // the spawned car before Start or any mode change uses them.
        InitCarModel();
        App.MgrLevel.Event_BeforeLoad += SaveCar;
    }

    /// <summary>
    /// Stores the bound decorations and the painted texture, then unsubscribes so later level loads
    /// do not call this object again.
    /// </summary>
    void SaveCar(string level)
    {
        SaveDecoratesData();
        App.MgrData.SaveCar(_AreaPaint.GetPaintTexture());
        App.MgrLevel.Event_BeforeLoad -= SaveCar;
    }

    void Start()
    {
        App.MgrAudio.Play("kids_good_time_34loop", true).volume = 0.2f;
        _BrushButtons[0].SelectBrush();
        // CheckCarID can remove the top-light slot, and it runs before the decorations are spawned
        // into the slots.
        CheckCarID();
        InitModeButton();
        InitDecorateLists();
        // InitDecorates must come after InitDecorateLists, because spawning reads the heads of the
        // queues it fills.
        InitDecorates();

        // The children of _Wheel are cached for FixedUpdate, which spins them only while the
        // carrier is moving.
        m_Wheels = new Transform[_Wheel.transform.childCount];
        for (int i = 0; i < m_Wheels.Length; i++)
        {
            m_Wheels[i] = _Wheel.transform.GetChild(i);
        }
    }

    void FixedUpdate()
    {
        if (m_CanWheelRot)
        {
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                // Each wheel turns 100 degrees per second around z. At a fixed step of 0.02 s that
                // is 2 degrees per step, with the direction set by m_WheelRotDir.
                m_Wheels[i].Rotate(new Vector3(0, 0, m_WheelRotDir * 100 * Time.fixedDeltaTime));
            }
        }
    }

    void CheckCarID()
    {
        // Car 2 has no top-light slot. Slot 3 is destroyed, the grid's cell width is set to 4, and
        // the grid is enabled one second later.
        if (App.MgrData._Car._ID == 2)
        {
            Destroy(_DecoratePoses[3].gameObject);
            UIGrid grid = _DecoratePoses[0].parent.GetComponent<UIGrid>();
            grid.cellWidth = 4;
            App.MgrTool.YieldMethod(1, () =>
            {
                grid.enabled = true;
            });
        }
    }

    void InitCarModel()
    {
        // The car id indexes the car prefab array directly, so each id in use needs a prefab at
        // that index.
        GameObject go = Instantiate(_CarModelsPrefabs[App.MgrData._Car._ID]) as GameObject;
        _CarModel = go.GetComponentInChildren<CarModel>();
        _AreaPaint = go.GetComponentInChildren<AreaPaint>();
    }

    void InitDecorateLists()
    {
        // Ids other than 0 to 3 fill no queue, which leaves every CreateNextDecorate call
        // returning early.
        switch (App.MgrData._Car._ID)
        {
            case 0:
            case 1:
            case 3:
                for (int i = 0; i < _RocketsPrefabs.Length; i++)
                {
                    m_RocketsList.Add(i);
                }
                for (int i = 0; i < App.MgrData._Car._Rockets.Count; i++)
                {
                    // Each queue starts as all prefab indices and loses the ids already saved on
                    // the car; List.Remove ignores ids that are missing. For example, 4 rocket
                    // prefabs and saved rockets with ids 1 and 3 leave the queue as [0, 2].
                    m_RocketsList.Remove(App.MgrData._Car._Rockets[i]._ID);
                }

                for (int i = 0; i < _SmokesPrefabs.Length; i++)
                {
                    m_SmokesList.Add(i);
                }
                for (int i = 0; i < App.MgrData._Car._Smokes.Count; i++)
                {
                    m_SmokesList.Remove(App.MgrData._Car._Smokes[i]._ID);
                }

                for (int i = 0; i < _PropsPrefabs.Length; i++)
                {
                    m_PropsList.Add(i);
                }
                for (int i = 0; i < App.MgrData._Car._Props.Count; i++)
                {
                    m_PropsList.Remove(App.MgrData._Car._Props[i]._ID);
                }

                for (int i = 0; i < _TopLightsPrefabs.Length; i++)
                {
                    m_TopLightList.Add(i);
                }
                // A negative saved top-light id means no top light is fitted, so the queue keeps
                // every id.
                if (App.MgrData._Car._TopLightID >= 0)
                {
                    m_TopLightList.Remove(App.MgrData._Car._TopLightID);
                }
                break;
            // Car 2 fills no top-light queue, to match the slot removed in CheckCarID.
            case 2:
                for (int i = 0; i < _RocketsPrefabs.Length; i++)
                {
                    m_RocketsList.Add(i);
                }
                for (int i = 0; i < App.MgrData._Car._Rockets.Count; i++)
                {
                    m_RocketsList.Remove(App.MgrData._Car._Rockets[i]._ID);
                }

                for (int i = 0; i < _SmokesPrefabs.Length; i++)
                {
                    m_SmokesList.Add(i);
                }
                for (int i = 0; i < App.MgrData._Car._Smokes.Count; i++)
                {
                    m_SmokesList.Remove(App.MgrData._Car._Smokes[i]._ID);
                }

                for (int i = 0; i < _PropsPrefabs.Length; i++)
                {
                    m_PropsList.Add(i);
                }
                for (int i = 0; i < App.MgrData._Car._Props.Count; i++)
                {
                    m_PropsList.Remove(App.MgrData._Car._Props[i]._ID);
                }
                break;
        }
    }

    void InitDecorates()
    {
        switch (App.MgrData._Car._ID)
        {
            case 0:
            case 1:
            case 3:
                CreateNextDecorate(Decorate.Type.Rocket);
                CreateNextDecorate(Decorate.Type.Smoke);
                CreateNextDecorate(Decorate.Type.prop);
                CreateNextDecorate(Decorate.Type.Toplight);
                break;
            case 2:
                CreateNextDecorate(Decorate.Type.Rocket);
                CreateNextDecorate(Decorate.Type.Smoke);
                CreateNextDecorate(Decorate.Type.prop);
                // For car 2 the top-light queue is empty, so this call returns without spawning
                // anything.
                CreateNextDecorate(Decorate.Type.Toplight);
                break;
        }
    }

    void SaveDecoratesData()
    {
        // The three saved lists are rebuilt from scratch from m_BindingDecorates. Top lights never
        // enter that list, and _TopLightID is not written here.
        App.MgrData._Car._Rockets.Clear();
        App.MgrData._Car._Smokes.Clear();
        App.MgrData._Car._Props.Clear();

        for (int i = 0; i < m_BindingDecorates.Count; i++)
        {
            Decorate d = m_BindingDecorates[i];
            DecorateData dd = new DecorateData();
            dd._ID = d._ID;
            dd._Pos = d.transform.localPosition;
            dd._Rot = d.transform.localRotation;
            // The sorting order is saved along with local position and rotation, so the drawing
            // order AddBindingDecorate set up can be restored.
            dd._Ord = d.GetComponent<SpriteRenderer>().sortingOrder;
            switch (d._Type)
            {
                case Decorate.Type.Rocket:
                    App.MgrData._Car._Rockets.Add(dd);
                    break;
                case Decorate.Type.Smoke:
                    App.MgrData._Car._Smokes.Add(dd);
                    break;
                case Decorate.Type.prop:
                    App.MgrData._Car._Props.Add(dd);
                    break;
            }
        }
    }

    void AddBindingDecorate(Decorate decorate)
    {
        // The Contains check stops the list from holding duplicates, so binding the same
        // decoration twice only re-sorts it.
        if (!m_BindingDecorates.Contains(decorate))
        {
            m_BindingDecorates.Add(decorate);
        }
        // DecorateCompare puts higher decorations first, so the lowest ones get the largest
        // sorting orders and draw on top. For example, decorations at y 2, 1 and 0 get orders 35,
        // 36 and 37.
        m_BindingDecorates.Sort(new DecorateCompare());

        int order = m_MinSpriteOrder;
        for (int i = 0; i < m_BindingDecorates.Count; i++)
        {
            m_BindingDecorates[i].GetComponent<SpriteRenderer>().sortingOrder = order;
            if (m_BindingDecorates[i]._Type == Decorate.Type.Rocket)
            {
                // A rocket's child Animator sprite is set one order below the rocket, so it draws
                // behind its own rocket.
                m_BindingDecorates[i].GetComponentInChildren<Animator>().GetComponent<SpriteRenderer>().sortingOrder = order - 1;
            }
            order++;
        }
    }

    public void BindingDecorate(Decorate decorate)
    {
        // The car's binding action plays for every type, top lights included.
        _CarModel.BindingAction();

        switch (decorate._Type)
        {
            case Decorate.Type.Rocket:
                // A bound id leaves its queue, so it is not offered in the tray again while it is
                // on the car.
                if (m_RocketsList.Contains(decorate._ID))
                {
                    m_RocketsList.Remove(decorate._ID);
                }
                AddBindingDecorate(decorate);
                break;
            case Decorate.Type.Smoke:
                if (m_SmokesList.Contains(decorate._ID))
                {
                    m_SmokesList.Remove(decorate._ID);
                }
                AddBindingDecorate(decorate);
                break;
            case Decorate.Type.prop:
                if (m_PropsList.Contains(decorate._ID))
                {
                    m_PropsList.Remove(decorate._ID);
                }
                AddBindingDecorate(decorate);
                break;
            // A top light only leaves its queue. It is not added to m_BindingDecorates, so it is
            // not re-sorted or saved with the other decorations.
            case Decorate.Type.Toplight:
                if (m_TopLightList.Contains(decorate._ID))
                {
                    m_TopLightList.Remove(decorate._ID);
                }
                break;
        }
    }

    public void DestroyDecorate(Decorate decorate)
    {
        switch (decorate._Type)
        {
            case Decorate.Type.Rocket:
                // Removing a decoration puts its id back in its queue, with no duplicate.
                if (!m_RocketsList.Contains(decorate._ID))
                {
                    m_RocketsList.Add(decorate._ID);
                }
                // A count of 1 means the returned id is the only one available. It is spawned
                // again into the tray; when the count is larger, nothing is spawned here.
                if (m_RocketsList.Count == 1)
                {
                    CreateNextDecorate(Decorate.Type.Rocket);
                }
                m_BindingDecorates.Remove(decorate);
                break;
            case Decorate.Type.Smoke:
                if (!m_SmokesList.Contains(decorate._ID))
                {
                    m_SmokesList.Add(decorate._ID);
                }
                if (m_SmokesList.Count == 1)
                {
                    CreateNextDecorate(Decorate.Type.Smoke);
                }
                m_BindingDecorates.Remove(decorate);
                break;
            case Decorate.Type.prop:
                if (!m_PropsList.Contains(decorate._ID))
                {
                    m_PropsList.Add(decorate._ID);
                }
                if (m_PropsList.Count == 1)
                {
                    CreateNextDecorate(Decorate.Type.prop);
                }
                m_BindingDecorates.Remove(decorate);
                break;
            // A returned top light is queued again but never respawned from here.
            case Decorate.Type.Toplight:
                if (!m_TopLightList.Contains(decorate._ID))
                {
                    m_TopLightList.Add(decorate._ID);
                }
                break;
        }
    }

    /// <summary>
    /// Passing the current id makes the next spawn skip that same decoration whenever another id is
    /// available.
    /// </summary>
    public void CreateNextDecorate(Decorate currentDecorate)
    {
        CreateNextDecorate(currentDecorate._Type, currentDecorate._ID);
    }

    /// <summary>
    /// Takes the head id of the type's queue. If it equals currentID, the head is rotated to the
    /// back and the new head is used, unless it is the only id, in which case nothing happens. The
    /// slot slides down to y -5 over 0.5 s, then the prefab is spawned into it, the id moves to the
    /// back, and the slot slides back to y 0. For example, queue [2, 5, 7] with currentID 2 becomes
    /// [5, 7, 2], spawns 5, and ends as [7, 2, 5].
    /// </summary>
    public void CreateNextDecorate(Decorate.Type type, int currentID = -1)
    {
        int id;
        switch (type)
        {
            case Decorate.Type.Rocket:
                if (m_RocketsList.Count == 0)
                {
                    return;
                }
                // Spawning does not take the id out of the queue; only BindingDecorate does that.
                id = m_RocketsList[0];
                if (currentID == id)
                {
                    if (m_RocketsList.Count == 1)
                    {
                        return;
                    }
                    m_RocketsList.Remove(id);
                    m_RocketsList.Add(id);
                    id = m_RocketsList[0];
                }

                TweenPosition.Begin(_DecoratePoses[0].gameObject, 0.5f, new Vector3(_DecoratePoses[0].localPosition.x, -5f));
                App.MgrTool.YieldMethod(0.5f, () =>
                {
                    // The id was captured before the 0.5 s delay, so the prefab matches the one
                    // chosen above even if the queue changes in between.
                    GameObject go = Instantiate(_RocketsPrefabs[id]) as GameObject;
                    go.transform.parent = _DecoratePoses[0];
                    go.transform.localPosition = Vector3.zero;
                    m_RocketsList.Remove(id);
                    m_RocketsList.Add(id);
                    TweenPosition.Begin(_DecoratePoses[0].gameObject, 0.5f, new Vector3(_DecoratePoses[0].localPosition.x, 0));
                });
                break;
            case Decorate.Type.Smoke:
                if (m_SmokesList.Count == 0)
                {
                    return;
                }
                id = m_SmokesList[0];
                if (currentID == id)
                {
                    if (m_SmokesList.Count == 1)
                    {
                        return;
                    }
                    m_SmokesList.Remove(id);
                    m_SmokesList.Add(id);
                    id = m_SmokesList[0];
                }

                TweenPosition.Begin(_DecoratePoses[1].gameObject, 0.5f, new Vector3(_DecoratePoses[1].localPosition.x, -5f));
                App.MgrTool.YieldMethod(0.5f, () =>
                {
                    GameObject go = Instantiate(_SmokesPrefabs[id]) as GameObject;
                    go.transform.parent = _DecoratePoses[1];
                    go.transform.localPosition = Vector3.zero;
                    m_SmokesList.Remove(id);
                    m_SmokesList.Add(id);
                    TweenPosition.Begin(_DecoratePoses[1].gameObject, 0.5f, new Vector3(_DecoratePoses[1].localPosition.x, 0));
                });
                break;
            case Decorate.Type.prop:
                if (m_PropsList.Count == 0)
                {
                    return;
                }
                id = m_PropsList[0];
                if (currentID == id)
                {
                    if (m_PropsList.Count == 1)
                    {
                        return;
                    }
                    m_PropsList.Remove(id);
                    m_PropsList.Add(id);
                    id = m_PropsList[0];
                }

                TweenPosition.Begin(_DecoratePoses[2].gameObject, 0.5f, new Vector3(_DecoratePoses[2].localPosition.x, -5f));
                App.MgrTool.YieldMethod(0.5f, () =>
                {
                    GameObject go = Instantiate(_PropsPrefabs[id]) as GameObject;
                    go.transform.parent = _DecoratePoses[2];
                    go.transform.localPosition = Vector3.zero;
                    m_PropsList.Remove(id);
                    m_PropsList.Add(id);
                    TweenPosition.Begin(_DecoratePoses[2].gameObject, 0.5f, new Vector3(_DecoratePoses[2].localPosition.x, 0));
                });
                break;
            case Decorate.Type.Toplight:
                if (m_TopLightList.Count == 0)
                {
                    return;
                }
                id = m_TopLightList[0];
                if (currentID == id)
                {
                    if (m_TopLightList.Count == 1)
                    {
                        return;
                    }
                    m_TopLightList.Remove(id);
                    m_TopLightList.Add(id);
                    id = m_TopLightList[0];
                }

                TweenPosition.Begin(_DecoratePoses[3].gameObject, 0.5f, new Vector3(_DecoratePoses[3].localPosition.x, -5f));
                App.MgrTool.YieldMethod(0.5f, () =>
                {
                    GameObject go = Instantiate(_TopLightsPrefabs[id]) as GameObject;
                    go.transform.parent = _DecoratePoses[3];
                    go.transform.localPosition = Vector3.zero;
                    m_TopLightList.Remove(id);
                    m_TopLightList.Add(id);
                    TweenPosition.Begin(_DecoratePoses[3].gameObject, 0.5f, new Vector3(_DecoratePoses[3].localPosition.x, 0));
                });
                break;
        }
    }

    /// <summary>
    /// Handlers are added with +=, and each one clears all three buttons' onClick after a single
    /// click. OnCarryMoveEnd calls this method again, so clicks are ignored while the carrier is
    /// moving.
    /// </summary>
    void InitModeButton()
    {
        UIEventListener.Get(_RightModeButton).onClick += delegate(GameObject go)
        {
            App.MgrTool.TweenPress(_RightModeButton, 0.2f, 1.2f);
            // The right button steps forward Paint to Wheel to Paster to Decorate; its collider is
            // off in Decorate.
            switch (_BuilderMode)
            {
                case BuilderMode.Paint:
                    _BuilderMode = BuilderMode.Wheel;
                    break;
                case BuilderMode.Wheel:
                    _BuilderMode = BuilderMode.Paster;
                    break;
                case BuilderMode.Paster:
                    _BuilderMode = BuilderMode.Decorate;
                    break;
            }
            App.MgrAudio.Play("press_instudio");
            // All three buttons are cleared, not just this one, so a second click on any button
            // cannot start another move or leave the scene mid-slide.
            UIEventListener.Get(_RightModeButton).onClick = null;
            UIEventListener.Get(_LeftModeButton).onClick = null;
            UIEventListener.Get(_NextLevel).onClick = null;
        };

        UIEventListener.Get(_LeftModeButton).onClick += delegate(GameObject go)
        {
            App.MgrTool.TweenPress(_LeftModeButton, 0.2f, 1.2f);
            // The left button steps backward. Paint has no earlier mode, but the button's collider
            // is off there.
            switch (_BuilderMode)
            {
                case BuilderMode.Paint:
                    break;
                case BuilderMode.Wheel:
                    _BuilderMode = BuilderMode.Paint;
                    break;
                case BuilderMode.Paster:
                    _BuilderMode = BuilderMode.Wheel;
                    break;
                case BuilderMode.Decorate:
                    _BuilderMode = BuilderMode.Paster;
                    break;
            }
            App.MgrAudio.Play("press_instudio");
            UIEventListener.Get(_LeftModeButton).onClick = null;
            UIEventListener.Get(_RightModeButton).onClick = null;
            UIEventListener.Get(_NextLevel).onClick = null;
        };

        UIEventListener.Get(_NextLevel).onClick += delegate(GameObject go)
        {
            // The TweenScale component is removed at once so the shake tween starts without a
            // scale tween still attached.
            DestroyImmediate(_NextLevel.GetComponent<TweenScale>());
            App.MgrTool.TweenShake(_NextLevel, 0);
            _BuilderMode = BuilderMode.End;
            App.MgrAudio.Play("press_instudio");
            UIEventListener.Get(_LeftModeButton).onClick = null;
            UIEventListener.Get(_RightModeButton).onClick = null;
            UIEventListener.Get(_NextLevel).onClick = null;
        };
    }

    /// <summary>
    /// The carrier moves at speed 30 with linear easing. The wall, the two backgrounds and the
    /// wheel layer move 1/20, 1/10, 1/5 and 1/4 of its x distance, at speeds 1.5, 3, 6 and 7.5, so
    /// every layer takes the same time. For example, a 12-unit carrier move takes 0.4 s, and so
    /// does the wall's 0.6-unit move at speed 1.5.
    /// </summary>
    void CarryMove(Vector3 pos)
    {
        float speedFactor = 1.5f;

        m_CanWheelRot = true;
        // Moving right gives a negative z spin, which is clockwise as seen from the camera.
        if (_Carry.transform.position.x < pos.x)
        {
            m_WheelRotDir = -1;
        }
        else
        {
            m_WheelRotDir = 1;
        }

        App.MgrAudio.MultPlay("conveyor_short");

        // The carrier's child colliders are disabled for the move, except those on one named
        // layer, which are skipped.
        m_CarryColliders = _Carry.GetComponentsInChildren<Collider2D>();
        for (int i = 0; i < m_CarryColliders.Length; i++)
        {
            if (m_CarryColliders[i].gameObject.layer == LayerMask.NameToLayer("Fuck"))
            {
                continue;
            }
            m_CarryColliders[i].enabled = false;
        }

        Hashtable args = new Hashtable();
        args.Add("position", pos);
        args.Add("speed", 20 * speedFactor);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("ignoretimescale", false);
        // Only the carrier's tween calls back OnCarryMoveEnd on this object; the layer tweens end
        // on their own.
        args.Add("oncomplete", "OnCarryMoveEnd");
        args.Add("oncompletetarget", gameObject);
        iTween.MoveTo(_Carry, args);

        // The offsets use only the x distance, so the layers keep their own y and z.
        float offsetX0 = (pos.x - _Carry.transform.position.x) / 20;
        Vector3 pos0 = new Vector3(_Wall.transform.position.x + offsetX0, _Wall.transform.position.y, _Wall.transform.position.z);
        Hashtable args0 = new Hashtable();
        args0.Add("position", pos0);
        args0.Add("speed", 1 * speedFactor);
        args0.Add("easetype", iTween.EaseType.linear);
        args0.Add("ignoretimescale", false);
        iTween.MoveTo(_Wall, args0);

        float offsetX1 = (pos.x - _Carry.transform.position.x) / 10;
        Vector3 pos1 = new Vector3(_BG1.transform.position.x + offsetX1, _BG1.transform.position.y, _BG1.transform.position.z);
        Hashtable args1 = new Hashtable();
        args1.Add("position", pos1);
        args1.Add("speed", 2 * speedFactor);
        args1.Add("easetype", iTween.EaseType.linear);
        args1.Add("ignoretimescale", false);
        iTween.MoveTo(_BG1, args1);

        float offsetX2 = (pos.x - _Carry.transform.position.x) / 5;
        Vector3 pos2 = new Vector3(_BG2.transform.position.x + offsetX2, _BG2.transform.position.y, _BG2.transform.position.z);
        Hashtable args2 = new Hashtable();
        args2.Add("position", pos2);
        args2.Add("speed", 4 * speedFactor);
        args2.Add("easetype", iTween.EaseType.linear);
        args2.Add("ignoretimescale", false);
        iTween.MoveTo(_BG2, args2);

        float offsetX3 = (pos.x - _Carry.transform.position.x) / 4;
        Vector3 pos3 = new Vector3(_Wheel.transform.position.x + offsetX3, _Wheel.transform.position.y, _Wheel.transform.position.z);
        Hashtable args3 = new Hashtable();
        args3.Add("position", pos3);
        args3.Add("speed", 5 * speedFactor);
        args3.Add("easetype", iTween.EaseType.linear);
        args3.Add("ignoretimescale", false);
        iTween.MoveTo(_Wheel, args3);
    }

    void OnCarryMoveEnd()
    {
        // Re-enabling skips colliders destroyed during the move, using Unity's null check on
        // destroyed objects.
        m_CanWheelRot = false;
        for (int i = 0; i < m_CarryColliders.Length; i++)
        {
            if(m_CarryColliders[i])
                m_CarryColliders[i].enabled = true;
        }
        // The button handlers are registered again only here, so the next mode change becomes
        // possible only once the carrier has arrived.
        InitModeButton();
    }

    public override void Lock()
    {
        // Besides the base lock, every BrushButton, Wheel and Decorate that FindObjectsOfType
        // returns is locked. Unlock below mirrors this.
        base.Lock();
        BrushButton[] brushButtons = FindObjectsOfType<BrushButton>();
        for (int i = 0; i < brushButtons.Length; i++)
        {
            brushButtons[i].Lock();
        }

        Wheel[] wheels = FindObjectsOfType<Wheel>();
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].Lock();
        }

        Decorate[] decorates = FindObjectsOfType<Decorate>();
        for (int i = 0; i < decorates.Length; i++)
        {
            decorates[i].Lock();
        }
    }

    public override void Unlock()
    {
        base.Unlock();
        BrushButton[] brushButtons = FindObjectsOfType<BrushButton>();
        for (int i = 0; i < brushButtons.Length; i++)
        {
            brushButtons[i].Unlock();
        }

        Wheel[] wheels = FindObjectsOfType<Wheel>();
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].Unlock();
        }

        Decorate[] decorates = FindObjectsOfType<Decorate>();
        for (int i = 0; i < decorates.Length; i++)
        {
            decorates[i].Unlock();
        }
    }

    /// <summary>
    /// Orders decorations by the world y of _RecPos, highest first. It never returns 0, even for
    /// equal heights.
    /// </summary>
    public class DecorateCompare : IComparer<Decorate>
    {
        public int Compare(Decorate de1, Decorate de2)
        {
            if (de1._RecPos.transform.position.y > de2._RecPos.transform.position.y)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
    }
}
