using UnityEngine;

/// <summary>
/// Reaches the managers, components of one persistent "App" object made on first use.
/// </summary>
public static class App
{
	/// <summary>
	/// The scene script of the current scene; each MgrScene sets itself in its Awake.
	/// </summary>
	public static MgrScene MgrScene;

	public static MgrTool MgrTool { get { return Get<MgrTool>(); } }
	public static MgrLevel MgrLevel { get { return Get<MgrLevel>(); } }
	public static MgrAudio MgrAudio { get { return Get<MgrAudio>(); } }
	public static MgrData MgrData { get { return Get<MgrData>(); } }
	public static MgrUnlock MgrUnlock { get { return Get<MgrUnlock>(); } }

	private static GameObject m_App;

	public static void Log(object msg)
	{
		Debug.Log(msg);
	}

	private static T Get<T>() where T : Component
	{
		// A destroyed object equals null, so the App object is made again after the world is reset.
		if (m_App == null)
		{
			Create();
		}
		return m_App.GetComponent<T>();
	}

	private static void Create()
	{
		// The ES2 type table is built in ES2Init's Awake, before MgrData's Start loads the car list.
		// ES2Init removes its own object in Start, so it gets an object of its own.
		new GameObject("ES2Init").AddComponent<ES2Init>();

		m_App = new GameObject("App");
		Object.DontDestroyOnLoad(m_App);
		m_App.AddComponent<MgrTool>();
		m_App.AddComponent<MgrLevel>();
		m_App.AddComponent<MgrAudio>();
		m_App.AddComponent<MgrData>();
		m_App.AddComponent<MgrUnlock>();
		m_App.AddComponent<FadeScene>();
	}
}
