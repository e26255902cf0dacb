using UnityEngine;

/// <summary>
/// A black mask over the screen on the App object, faded in and out around level loads.
/// </summary>
public class FadeScene : MonoBehaviour
{
	public float _FadeTime = 0.3f;

	private GameObject m_Mask;

	void Awake()
	{
		// A blank white sprite tinted black, fully transparent until a fade out.
		Texture2D tex = new Texture2D(1, 1);
		tex.SetPixel(0, 0, Color.white);
		tex.Apply();

		m_Mask = new GameObject("FadeMask");
		m_Mask.transform.parent = transform;
		m_Mask.transform.localScale = new Vector3(100, 100, 1);
		SpriteRenderer sr = m_Mask.AddComponent<SpriteRenderer>();
		sr.sprite = Sprite.Create(tex, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1);
		sr.color = new Color(0, 0, 0, 0);
		sr.sortingOrder = 10000;
	}

	public static void FadeIn()
	{
		FadeScene fade = App.MgrLevel.GetComponent<FadeScene>();
		TweenAlpha.Begin(fade.m_Mask, fade._FadeTime, 0);
	}

	public static void FadeOut()
	{
		FadeScene fade = App.MgrLevel.GetComponent<FadeScene>();
		TweenAlpha.Begin(fade.m_Mask, fade._FadeTime, 1);
	}
}
