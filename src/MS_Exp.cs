/*
 * Scene manager for the driving levels: it spawns the car, plays background music and decides
 * after a delay whether the player gets control.
 */
using UnityEngine;

public class MS_Exp : MgrScene
{
    public Car _Car;
    public GameObject[] _CarPrefabs;
    public Transform _CarPos;
    public bool _IsFree;

    private AudioSource m_BGAudio;

    private void OnEnable()
    {
        // The prefab index is the saved car's _ID, so _CarPrefabs must be ordered by car ID.
        GameObject g = Instantiate(_CarPrefabs[App.MgrData._Car._ID]) as GameObject;
        _Car = g.GetComponent<Car>();
        g.transform.position = _CarPos.position;
        // Points the camera's follow target at the new car.
        Camera.main.GetComponent<CameraFollow>()._Target = _Car.transform;
    }


    /// <summary>
    /// Runs after OnEnable, so _Car already exists when the delayed callback uses it.
    /// </summary>
    void Start()
    {
        foreach (var a in FindObjectsOfType<Animator>())
        {
            if (a.name == "Paopao")
            {
                continue;
            }
            if (a.name == "Flower")
            {
                continue;
            }
            // Every Animator except those on objects named Paopao or Flower gets an
            // AutoAnimatorEnable component.
            a.gameObject.AddComponent<AutoAnimatorEnable>();
        }

        m_BGAudio = App.MgrAudio.RandomPlay(new string[] { "kids_good_time_1loop", "kids_good_time_2loop", "kids_good_time_3loop", "kids_good_time_4loop" }, true);
        m_BGAudio.loop = true;
        m_BGAudio.volume = 0.2f;

        // After 3 seconds, free levels skip the unlock check. Otherwise the callback passed to
        // CheckUnlock grants player control. A false result brakes the car and leaves it out of
        // control.
        App.MgrTool.YieldMethod(3f, delegate()
        {
            if (_IsFree)
                return;

            if (!App.MgrUnlock.CheckUnlock(delegate()
            {
                _Car._ControlState = Car.ControlState.PlayerControl;
            }))
            {
                _Car._DriveState = Car.DriveState.Brake;
                _Car._ControlState = Car.ControlState.LostControl;
            }
        });
	}

    /// <summary>
    /// Called by Destnation on arrival: stops the music and plays the end cue.
    /// </summary>
    public void EndBGAudio()
    {
        m_BGAudio.Stop();
        App.MgrAudio.Play("scene_end", 0.5f);
    }
}
