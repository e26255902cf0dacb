using UnityEngine;

/// <summary>
/// Lets animation events play sounds by name.
/// </summary>
public class AE_Audio : MonoBehaviour
{
	void AE_PlayAudio(string name)
	{
		App.MgrAudio.Play(name);
	}
}
