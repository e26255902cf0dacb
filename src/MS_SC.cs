/*
 * Car selection scene whose Lock and Unlock also lock or unlock every CarButton it finds.
 */
using UnityEngine;

/// <summary>
/// 选汽车界面
/// </summary>
public class MS_SC : MgrScene
{
	public override void Lock()
	{
		base.Lock();
		foreach (CarButton bt in FindObjectsOfType<CarButton>())
		{
			bt.Lock();
		}
	}

	public override void Unlock()
	{
		base.Unlock();
		foreach (CarButton bt in FindObjectsOfType<CarButton>())
		{
			bt.Unlock();
		}

	}
}
