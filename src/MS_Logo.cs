/*
 * Logo scene: schedules sound cues from 0.5 to 4 seconds. It then moves to the Title scene at the
 * 5-second mark or on the first click after 0.5 seconds, whichever comes first.
 */
using UnityEngine;

public class MS_Logo : MgrScene
{
    /// <summary>
    /// Starts true so clicks in the first 0.5 seconds are ignored, and the 0.5 s callback clears
    /// it. Whichever of the click or the 5 s timer runs first sets it again, so Title loads only
    /// once.
    /// </summary>
    private bool m_Click = true;

    void Start()
    {
        App.MgrTool.YieldMethod(5, delegate()
        {
            if (m_Click)
                return;
            m_Click = true;
            App.MgrLevel.Load("Title", 0, LoadType.StreamAsync);
        });

        App.MgrTool.YieldMethod(0.5f, delegate()
        {
            m_Click = false;
            App.MgrAudio.Play("truck_select", false, 1, 1);
        });

        App.MgrTool.YieldMethod(1.9f, delegate()
        {
            App.MgrAudio.Play("spary_logo", false, 1, 1);
        });

        App.MgrTool.YieldMethod(2.6f, delegate()
        {
            App.MgrAudio.Play("car_jump", false, 1, 1);
        });

        App.MgrTool.YieldMethod(3.6f, delegate()
        {
            App.MgrAudio.Play("old_car", false, 1, 1);
        });

        App.MgrTool.YieldMethod(4f, delegate()
        {
            App.MgrAudio.Play("truck_off", false, 1, 1);
        });
    }

    void OnClick()
    {
        if (m_Click)
            return;

        m_Click = true;
        App.MgrLevel.Load("Title", 0, LoadType.StreamAsync);
        // Disables the collider so later clicks are not received.
        collider2D.enabled = false;
    }
}
