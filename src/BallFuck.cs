/*
 * Keeps each _Fucks transform near this object and stops every BallFuck's colliders from colliding
 * with any other BallFuck's colliders.
 */
using UnityEngine;

public class BallFuck : MonoBehaviour {
	public Transform[] _Fucks;
	private Transform m_Tra;
	void Start () {
		m_Tra = transform;
		var bfs = FindObjectsOfType<BallFuck>();
		foreach (var bf in bfs) {
			if (bf!=this) {
				var cols1 = GetComponentsInChildren<Collider2D>();
				var cols2 = bf.GetComponentsInChildren<Collider2D>();
				for (int i = 0; i < cols1.Length; i++) {
					for (int j = 0; j < cols2.Length; j++) {
						Physics2D.IgnoreCollision(cols1[i], cols2[j]);
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		for (int i = 0; i < _Fucks.Length; i++) {
			if (Vector3.Distance(_Fucks[i].position, m_Tra.position)>2.2f) {
				// Beyond 2.2 world units the transform is pulled back to local length 1.8 in the
				// same direction, e.g. local (3,0,0) becomes (1.8,0,0).
				_Fucks[i].localPosition = _Fucks[i].localPosition.normalized*1.8f;
			}
		}
	}
}
