// Stand-in for NGUI's UIEventListener: a component that turns the touch messages the host sends
// to an object (OnClick, OnPress, OnDragOver) into delegate calls.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VoidDelegate onDragOver;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    void OnClick()
    {
        VoidDelegate d = onClick;
        if (d != null) d(gameObject);
    }

    void OnPress(bool isPressed)
    {
        BoolDelegate d = onPress;
        if (d != null) d(gameObject, isPressed);
    }

    void OnDragOver(GameObject dragged)
    {
        VoidDelegate d = onDragOver;
        if (d != null) d(gameObject);
    }
}
