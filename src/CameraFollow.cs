using UnityEngine;

/// <summary>
/// Keeps the camera over the target's x and y, at its own z.
/// </summary>
public class CameraFollow : MonoBehaviour
{
	public Transform _Target;

	void LateUpdate()
	{
		if (_Target == null)
		{
			return;
		}
		transform.position = new Vector3(_Target.position.x, _Target.position.y, transform.position.z);
	}
}
