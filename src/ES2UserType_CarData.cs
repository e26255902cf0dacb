using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DecorateData
{
	public int _ID;
	public Vector3 _Pos;
	public Quaternion _Rot;
	public int _Ord;
}

[Serializable]
public class CarData
{
	public int _ID;

	public string _BodyName;
	public int _LeftWheelID;
	public int _RightWheelID;
	public List<DecorateData> _Rockets;
	public List<DecorateData> _Smokes;
	public List<DecorateData> _Props;
	/// <summary>
	/// Starts at -1 in both constructors, while the other IDs start at 0.
	/// </summary>
	public int _TopLightID = -1;

	/// <summary>
	/// Both constructors create the three lists empty, so items can be added without null checks.
	/// </summary>
	public CarData()
	{
		_Rockets = new List<DecorateData>();
		_Smokes = new List<DecorateData>();
		_Props = new List<DecorateData>();
	}

	public CarData(int id)
	{
		_ID = id;
		_Rockets = new List<DecorateData>();
		_Smokes = new List<DecorateData>();
		_Props = new List<DecorateData>();
	}
}
