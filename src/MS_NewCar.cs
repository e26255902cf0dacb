/*
 * Garage scene: builds a paged grid of saved cars and wires up the add and delete buttons.
 */
using UnityEngine;

public class MS_NewCar : MgrScene
{
	/// <summary>
	/// Delete mode is read from and set through the delete button's renderer, and every grid child
	/// is told through MSG_ButtonMode.
	/// </summary>
	public bool _CanDelete
	{
		get
		{
			return _DeleteButton.enabled;
		}
		set
		{
			_DeleteButton.enabled = value;
			_Grid.BroadcastMessage("MSG_ButtonMode", value, SendMessageOptions.DontRequireReceiver);
		}
	}

	public GameObject _AddButton;
	public Grid _Grid;
	public Points _Points;
	public GameObject[] _CarButtonPrefabs;
	public Renderer _DeleteButton;

	void Start()
	{
		//add
		UIEventListener.Get(_AddButton).onClick += (go) =>
		{
			App.MgrAudio.MultPlay("delete_confirm");
			App.MgrTool.TweenPress(_AddButton, 0.2f, 1.2f);
			App.MgrLevel.Load("SelectCar", 0.3f, LoadType.LoadingCacheStreamFadeAsync);
			// Clearing the handler makes the add button work only once.
			UIEventListener.Get(_AddButton).onClick = null;
		};

		//delete
		UIEventListener.Get(_DeleteButton.gameObject).onClick += (go) =>
		{
			_CanDelete = !_CanDelete;
			App.MgrAudio.MultPlay("delete_confirm");
		};


		// Grid.AddItem needs the slots that Grid.Start builds, and the cars are added 0.1 seconds
		// later.
		App.MgrTool.YieldMethod(0.1f, () =>
			{
				InitPhotoCars();
			});
	}

	void InitPhotoCars()
	{
		foreach (CarData car in App.MgrData._CarDatas)
		{
			// The prefab is picked by the car's ID, so IDs index _CarButtonPrefabs.
			GameObject go = Instantiate(_CarButtonPrefabs[car._ID]) as GameObject;
			_Grid.AddItem(go);
			PhotoCar pc = go.GetComponentInChildren<PhotoCar>();
			pc.Init(car);
		}

		_Points.Init(_Grid._PageCount);
		FadeScene.FadeIn();
	}
}
