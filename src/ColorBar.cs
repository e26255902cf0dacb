/*
 * Holds the palette. Pressing a color item picks it, and dragging over other items while still
 * held picks those too. Each pick updates the paint area and the brush tints, and saves its index,
 * which is restored at start.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SubColor {
	public Color32[] _Colors;
}
/// <summary>
/// 颜色面板类
/// </summary>
public class ColorBar : MonoBehaviour {
	/// <summary>
	/// 所有颜色框
	/// </summary>
	public GameObject[] _ColoItems;
	/// <summary>
	/// 所有颜色值
	/// </summary>
	public Color32[] _Colors;
	/// <summary>
	/// 所有子颜色值
	/// </summary>
	public SubColor[] _SubColors;
	/// <summary>
	/// 当前颜色IndicatorItem对象
	/// </summary>
	public GameObject _CurrentItem;
	/// <summary>
	/// 当前颜色值
	/// </summary>
	public Color32 _CurrentColor;
	private bool m_CanSelect;
	private int m_CurrentID;
	private MS_Builder m_MgrScene;
	void Start () {
		m_MgrScene = App.MgrScene as MS_Builder;
		// Alpha is forced to 255 so every palette color is opaque.
		for (int i = 0; i < _Colors.Length; i++) {
			_Colors[i].a = 255;
		}
		foreach (var colorItem in _ColoItems) {
			UIEventListener.Get(colorItem).onDragOver+=(go)=>{
				if(m_CanSelect) {
					// The index is the second space-separated part of the item name, e.g. "Color
					// 3" gives 3. It indexes _Colors, _SubColors and _ColoItems alike.
					var id = Convert.ToInt32(go.name.Split(' ')[1]);
					SelectColor(id);
					
					App.MgrAudio.MultPlay ("touch_clolor", 1, 1);
				}
			};
			UIEventListener.Get(colorItem).onPress +=(go,isDown)=>{
				if(isDown) {
					// m_CanSelect is true only between press and release, so drag-over picks
					// happen only while a press is held.
					m_CanSelect = true;
					var id = Convert.ToInt32(go.name.Split(' ')[1]);
					SelectColor(id);
					App.MgrAudio.MultPlay ("touch_clolor", 1, 1);
				} else {
					m_CanSelect = false;
				}
			};
		}
		SelectColor(PlayerPrefs.GetInt("ColorBar_ColorID",0));
	}
	
    void SelectColor(int id) {
        m_CurrentID = id;
        _CurrentColor = _Colors[id];
        _CurrentItem.transform.position = _ColoItems[id].transform.position;
        m_MgrScene._AreaPaint.SetColor(_CurrentColor,_SubColors[m_CurrentID]._Colors);
        foreach (var item in m_MgrScene._BrushButtons) {
            item.ChangeColor(_CurrentColor);
        }
		PlayerPrefs.SetInt("ColorBar_ColorID",id);
    }
	
    public Color32[] GetSelectSubColors() {
        return _SubColors[m_CurrentID]._Colors;
    }
	
	public void StopSelect() {
		m_CanSelect = false;
	}
}
