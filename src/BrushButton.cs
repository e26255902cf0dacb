/*
 * One painting-tool button. Pressing it selects its draw mode on the scene's paint area and tilts
 * it among the scene's brush buttons. A button that isn't free must first pass the unlock manager.
 */
using UnityEngine;

public class BrushButton : MonoBehaviour {
	/// <summary>
	/// 为这个画笔更换颜色
	/// </summary>
	/// <value>The color of the brush.</value>
	public SpriteRenderer[] _ColorSprites;
	public DrawMode _DrawMode;
	public Texture2D _Brush;
	public bool _IsFree;
	public GameObject _Lock;
	public GameObject _Shadow;
	private MS_Builder m_MgrScene;

	void Start () {
		m_MgrScene = App.MgrScene as MS_Builder;
	}

	public void ChangeColor(Color32 color)  {
		foreach (var line in _ColorSprites) {
			line.color = color;
		}
	}
	void OnPress (bool isDown)
	{
		if (_IsFree) {
			if(isDown) {
				SelectBrush();
				App.MgrAudio.MultPlay ("touch_press", 1, 1);
			}
		} else {
			if(isDown) {
				// When unlock isn't granted at once, painting pauses. The success callback resumes
				// it and replays the press so the brush gets selected, while the failure callback
				// only resumes it.
				if(App.MgrUnlock.CheckUnlock(	()=>{//win
					m_MgrScene._AreaPaint.Resume();
					OnPress(true);
				},()=>{// fail
					m_MgrScene._AreaPaint.Resume();
				})) {
					SelectBrush();
					App.MgrAudio.MultPlay ("touch_press", 1, 1);
				} else {
					m_MgrScene._AreaPaint.Pause();
				}
			}
		}


	}

	public void SelectBrush() {
		// The chosen button tilts to -45 degrees and every other one returns upright, both over
		// 0.2 seconds.
		foreach (var item in m_MgrScene._BrushButtons) {
			if (item==this) {
				iTween.RotateTo(item.gameObject, new Vector3(0,0,-45), 0.2f);
			}else {
				iTween.RotateTo(item.gameObject, Vector3.zero, 0.2f);
			}
		}
		
		switch (_DrawMode) {
		case DrawMode.Pencil:
			m_MgrScene._AreaPaint.UsePencil();
			break;
		case DrawMode.Brush:
			m_MgrScene._AreaPaint.UseBrush(_Brush);
			break;
		case DrawMode.Spray:
			m_MgrScene._AreaPaint.UseSpray(_Brush);
			break;
		case DrawMode.Scatter:
			// Scatter mode takes the sub-color set of the color currently picked in the color bar.
			m_MgrScene._AreaPaint.UseScatter(_Brush,m_MgrScene._ColorBar.GetSelectSubColors(), null, null);
			break;
		default:
			break;
		}
		m_MgrScene._CurrentBrush = this;
		
	}

	public void Lock () {
		if (_IsFree) {
			return;
		}
		_Lock.SetActive(true);
		_Shadow.SetActive(true);
	}
	
	public void Unlock () {
		if (_IsFree) {
			return;
		}
		_Lock.SetActive(false);
		_Shadow.SetActive(false);
	}
}
