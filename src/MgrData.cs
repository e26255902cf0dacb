/*
 * Keeps the saved car list, which is loaded in Start, and the car being edited.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MgrData : MonoBehaviour
{
	public List<CarData> _CarDatas;
	public float _Incline;

	public CarData _Car = new CarData();

	public void InitCarDatas()
	{
		if (ES2.Exists("CarDatas"))
		{
			_CarDatas = ES2.LoadList<CarData>("CarDatas");
		}
		else
		{
			_CarDatas = new List<CarData>();
		}
	}

	public void SaveCar(Texture2D body)
	{
		// A car without a body image gets a timestamped file name once.
		if (string.IsNullOrEmpty(App.MgrData._Car._BodyName))
		{
			DateTime date = DateTime.Now;
			string name = "Body" + date.ToString("yyyyMMddHHmmss") + ".png";
			App.MgrData._Car._BodyName = name;
		}

		ES2.SaveImage(body, App.MgrData._Car._BodyName);
		// Removing first moves an already saved car to the front instead of listing it twice.
		if (_CarDatas.Contains(_Car))
		{
			_CarDatas.Remove(_Car);
		}
		_CarDatas.Insert(0, _Car);
		ES2.Save<CarData>(_CarDatas, "CarDatas");

		// Reaching 28 cars deletes the oldest one, which is last in the list, together with its
		// image, and saves again.
		if (_CarDatas.Count == 28)
		{
			DeleteCar(_CarDatas[27]);
		}
	}

	public void DeleteCar(CarData car)
	{
		if (_CarDatas.Contains(car))
		{
			_CarDatas.Remove(car);
		}
		ES2.Delete(car._BodyName);
		ES2.Save<CarData>(_CarDatas, "CarDatas");
	}

	void Start()
	{
		InitCarDatas();
	}
}
