/*
 * Declares the car and decoration records the game saves, plus the ES2Type serializers for them.
 * Each Write emits fields in a fixed order and the matching Read takes them back in that same
 * order. Adding, removing or reordering a field must therefore change both methods together, or
 * existing saves will read misaligned values.
 */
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
	/// Starts at -1 rather than 0 unless changed, and Read overwrites it with the stored value.
	/// </summary>
	public int _TopLightID = -1;

	/// <summary>
	/// The serializer's Read uses this constructor. Both constructors start with three empty lists,
	/// so callers can add to them without null checks.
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

/// <summary>
/// Writes and reads the fields of CarData in declaration order.
/// </summary>
public class ES2UserType_CarData : ES2Type
{
	public ES2UserType_CarData() : base(typeof(CarData))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		CarData data = (CarData)obj;
		writer.Write(data._ID);
		writer.Write(data._BodyName);
		writer.Write(data._LeftWheelID);
		writer.Write(data._RightWheelID);
		// Each list is written through the registered DecorateData type.
		writer.Write(data._Rockets);
		writer.Write(data._Smokes);
		writer.Write(data._Props);
		writer.Write(data._TopLightID);
	}

	public override object Read(ES2Reader reader)
	{
		CarData data = new CarData();
		data._ID = reader.Read<int>();
		data._BodyName = reader.Read<string>();
		data._LeftWheelID = reader.Read<int>();
		data._RightWheelID = reader.Read<int>();
		// ReadList returns new lists that replace the empty ones from the constructor.
		data._Rockets = reader.ReadList<DecorateData>();
		data._Smokes = reader.ReadList<DecorateData>();
		data._Props = reader.ReadList<DecorateData>();
		data._TopLightID = reader.Read<int>();
		return data;
	}
}

/// <summary>
/// Writes and reads the fields of DecorateData in declaration order.
/// </summary>
public class ES2UserType_DecorateData : ES2Type
{
	public ES2UserType_DecorateData() : base(typeof(DecorateData))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		DecorateData data = (DecorateData)obj;
		writer.Write(data._ID);
		writer.Write(data._Pos);
		writer.Write(data._Rot);
		writer.Write(data._Ord);
	}

	public override object Read(ES2Reader reader)
	{
		DecorateData data = new DecorateData();
		data._ID = reader.Read<int>();
		data._Pos = reader.Read<Vector3>();
		data._Rot = reader.Read<Quaternion>();
		data._Ord = reader.Read<int>();
		return data;
	}
}
