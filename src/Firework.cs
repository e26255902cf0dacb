/*
 * Each time the scene's car enters this trigger, plays a random fireworks sound and every child
 * particle system. Start turns looping off on all of them, so each entry fires a single burst.
 */
using UnityEngine;

public class Firework : MonoBehaviour
{
    private ParticleSystem[] m_Particles;
    private MS_Exp m_MgrScene;

    private void Start()
    {
        m_MgrScene = App.MgrScene as MS_Exp;

        m_Particles = GetComponentsInChildren<ParticleSystem>();
        foreach (var p in m_Particles)
        {
            p.loop = false;
        }

        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                App.MgrAudio.RandomPlay(new string[] { "fireworks_1", "fireworks_2", "fireworks_3" });
                foreach (var p in m_Particles)
                {
                    p.Play();
                }
            }
        };
    }
}
