/*
 * Each frame, any listed transform more than 0.9 units from this object is moved to 0.7 units from
 * its local origin along its current local direction.
 */
using UnityEngine;

public class Fuck : MonoBehaviour
{
    public Transform[] _Fucks;
    private Transform m_Tra;

    private void Start()
    {
        m_Tra = transform;
    }

    private void Update()
    {
        for (int i = 0; i < _Fucks.Length; i++)
        {
            if (Vector3.Distance(_Fucks[i].position, m_Tra.position) > 0.9f)
            {
                _Fucks[i].localPosition = _Fucks[i].localPosition.normalized * 0.7f;
            }
        }
    }
}
