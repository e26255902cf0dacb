/*
 * Title screen: chooses the Chinese or English title by system language, and starts the music and
 * the driving animation. The play button can load NewCar only after three seconds, and only once.
 */
using UnityEngine;

public class Title : MgrScene
{
	public Transform _Page1;
	public Transform _Page2;

	public Transform _Car;

	public GameObject _Play;
	public Animator _Dino;

	public GameObject _Title_EN;
	public GameObject _Title_CN;
	public GameObject _Title_CN2;
	public GameObject _Shadow;

	void Start()
	{
		if (Application.systemLanguage == SystemLanguage.Chinese)
		{
			_Title_CN.SetActive(true);
			_Title_EN.SetActive(false);

			// The Chinese title adds its second part after 1 second and the shadow after 1.5
			// seconds.
			App.MgrTool.YieldMethod(1, () =>
				{
					_Title_CN2.SetActive(true);
				});

			App.MgrTool.YieldMethod(1.5f, () =>
				{
					_Shadow.SetActive(true);
				});
		}
		else
		{
			_Title_CN.SetActive(false);
			_Title_EN.SetActive(true);
		}



		App.MgrAudio.Play("index_loop5_kids-having-a-good-time", true, 1, 1);
		_Dino.SetBool("IsDriving", true);


		App.MgrTool.YieldMethod(3, () =>
			{
				UIEventListener.Get(_Play).onClick += (go) =>
				{
					App.MgrAudio.Play("index_truck_press");
					DestroyImmediate(_Play.GetComponent<TweenScale>());
					App.MgrTool.TweenShake(_Play, 0);
					App.MgrLevel.Load("NewCar", 0.5f, LoadType.LoadingCacheStreamFadeInAsync);
					UIEventListener.Get(_Play).onClick = null;
				};
			});


	}

	void FixedUpdate()
	{
		// The two background pages leapfrog: once the car is more than 160 units past a page, that
		// page jumps 218 units ahead and its y and z reset to 0.
		if (_Car.position.x - _Page1.position.x > 160)
		{
			_Page1.position = new Vector3(_Page1.position.x + 218, 0);
		}
		if (_Car.position.x - _Page2.position.x > 160)
		{
			_Page2.position = new Vector3(_Page2.position.x + 218, 0);
		}
	}
}
