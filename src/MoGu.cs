/*
 * Opens at random intervals of 2 to 5 seconds, but only while visible. Open starts the Open
 * animation. The AE_Open animation event then launches a platform upward and flings the items out.
 * The items fade in and out, and everything resets 1.2 seconds later.
 */
using UnityEngine;

public class MoGu : MonoBehaviour
{
    public Rigidbody2D[] _Items;
    public GameObject _Land;
    private Vector3[] m_StartPos;
    /// <summary>
    /// Set by Open and cleared by the reset callback in AE_Open, so no second opening starts in
    /// between.
    /// </summary>
    private bool m_IsOpen;
    /// <summary>
    /// Position the platform is snapped back to 0.3 s after its launch.
    /// </summary>
    private Vector3 m_LandPos;

    private void Start()
    {
        m_LandPos = _Land.transform.position;
        m_StartPos = new Vector3[_Items.Length];
        for (int i = 0; i < _Items.Length; ++i)
        {
            m_StartPos[i] = _Items[i].transform.position;
        }

        App.MgrTool.RandomMethod(gameObject, delegate()
        {
            Open();
        }, 2f, 5f);
    }

    public void Open()
    {
        if (!m_IsOpen)
        {
            if (renderer.isVisible)
            {
                m_IsOpen = true;
                GetComponent<Animator>().Play("Open");
                App.MgrAudio.RandomPlay(new string[] { "cartoon_pop_1", "cartoon_pop_2", "cartoon_pop_3", "cartoon_pop_4" });
            }
        }
    }

    public void AE_Open()
    {
        _Land.rigidbody2D.isKinematic = false;
        // An impulse of six times the mass changes the platform's upward velocity by 6 units/s,
        // whatever its mass.
        _Land.rigidbody2D.AddForce(Vector2.up * _Land.rigidbody2D.mass * 6, ForceMode2D.Impulse);

        App.MgrTool.YieldMethod(0.3f, delegate()
        {
            _Land.rigidbody2D.isKinematic = true;
            _Land.transform.position = m_LandPos;
        });

        for (int i = 0; i < _Items.Length; ++i)
        {
            _Items[i].isKinematic = false;
        }

        for (int i = 0; i < _Items.Length; ++i)
        {
            // Random.Range with int arguments excludes the upper bound, so x is -3 to 2 and y is
            // 10 to 12.
            _Items[i].AddForce(new Vector2(Random.Range(-3, 3), Random.Range(10, 13)), ForceMode2D.Impulse);
            TweenAlpha.Begin(_Items[i].gameObject, 0.3f, 1f);
            var go = _Items[i].gameObject;
            App.MgrTool.YieldMethod(0.9f, delegate()
            {
                TweenAlpha.Begin(go, 0.3f, 0f);
            });
            // This reset is scheduled once per item, and each run resets all items. With 3 items
            // it runs 3 times at the 1.2 s mark.
            App.MgrTool.YieldMethod(1.2f, delegate()
            {
                m_IsOpen = false;
                for (int n = 0; n < _Items.Length; ++n)
                {
                    _Items[n].transform.position = m_StartPos[n];
                    _Items[n].isKinematic = true;
                }
            });
        }
    }
}
