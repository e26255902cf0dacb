// Stand-in for NGUI's UICamera: only the object under the touch being delivered, which the host
// sets while it sends touch messages (OnFingerDown and the like).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static GameObject currentObject;

    static UICamera()
    {
        Host.Resetting += () => currentObject = null;
    }
}
