// Stand-in for NGUI's UIGrid: when enabled it lays out its active children in one row, cellWidth
// apart from local x = 0 (y = 0, z kept), then switches itself off; scripts set enabled = true to
// re-lay. It lays out on enable and in its next two Updates, so children destroyed in the frame
// it was enabled in (Destroy takes effect at the end of the frame) are gone from the final layout.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 1f;

    int m_Updates;

    void OnEnable()
    {
        m_Updates = 0;
        Reposition();
    }

    void Update()
    {
        Reposition();
        if (++m_Updates >= 2)
        {
            enabled = false;
        }
    }

    void Reposition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child == null || !child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(index * cellWidth, 0f, child.localPosition.z);
            index++;
        }
    }
}
