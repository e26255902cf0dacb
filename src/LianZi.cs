/*
 * Shows this object only while _Alpha is on-screen. Start detaches _Alpha from its parent so it is
 * not deactivated along with this object and can still report becoming visible.
 */
using UnityEngine;

public class LianZi : MonoBehaviour
{
    public GameObject _Alpha;

    void Start()
    {
        VisibleEvent.Get(_Alpha).Event_BecameVisible += delegate()
        {
            gameObject.SetActive(true);
        };

        VisibleEvent.Get(_Alpha).Event_BecameInvisible += delegate()
        {
            App.Log("OK");
            gameObject.SetActive(false);
        };

        _Alpha.transform.parent = null;
        gameObject.SetActive(false);
    }
}
