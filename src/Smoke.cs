/*
 * Sets smoke by scene type: in an MS_Exp scene emission waits one second after spawning, and in an
 * MS_NewCar scene the object is removed at once.
 */
using UnityEngine;

public class Smoke : MonoBehaviour
{
    void Awake()
    {
        if (App.MgrScene is MS_Exp)
        {
            particleSystem.enableEmission = false;

            App.MgrTool.YieldMethod(1f, () =>
            {
                particleSystem.enableEmission = true;
            });
        }
        else if (App.MgrScene is MS_NewCar)
        {
            Destroy(gameObject);
        }
    }
}
