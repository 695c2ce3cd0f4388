/*
 * Grows from zero scale while moving in from point0, and lives only as long as its original
 * parent.
 */
using UnityEngine;

public class Deer: MonoBehaviour
{
	private Transform parent;
	private bool is_destroy;

	void Awake() // parent를 미리 확보
	{
		parent = this.transform.parent;
		this.transform.SetParent(null);
	}

	void Start()
	{
		GameObject Point = GameObject.Find("point0");

		iTween.MoveFrom(gameObject, iTween.Hash("position", Point.transform, "easetype", "linear", "time", 3));
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "easetype", "easeInOutCirc", "time", 3));
	}

	void Update()
	{
		if(is_destroy)	// 파괴된 상태 = PLAYER가 삭제된 상태이므로 더이상 로직을 처리하지 않음
		{
			return;
		}

		// Destroyed objects compare equal to null, so this fires once the parent is gone; the flag
		// stops repeated Destroy calls.
		if(parent == null)
		{
			is_destroy = true;
			Destroy(gameObject, 1.0f);
			return;
		}
	}
}
