/*
 * Stretches this object horizontally with the car's speed, from 0.4 at rest up to 2.
 */
using UnityEngine;

public class Fire : MonoBehaviour
{
    private Rigidbody2D m_Car;
    private Transform m_Tra;

    void OnEnable()
    {
        m_Car = ((App.MgrScene as MS_Exp)._Car).GetComponent<Rigidbody2D>();
        m_Tra = transform;
    }

    void Update()
    {
        // Speed 10 gives 2 × (0.3 + 0.2) = 1, and any speed of about 27 or more caps at 2.
        m_Tra.localScale = new Vector3(2f * Mathf.Clamp01(Mathf.Abs(m_Car.velocity.magnitude * 0.03f) + 0.2f), 1, 1);
    }
}
