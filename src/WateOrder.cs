/*
 * Declares a Water reference and a private int field, and no behavior.
 */
using UnityEngine;

public class WateOrder : MonoBehaviour {
	public Water _Water;
	private int m_StartOrder;
}
