using UnityEngine;

public class Feather: MonoBehaviour
{
	GameObject target;

	private Transform parent;
	private bool is_destroy;

	void Awake() // parent를 미리 확보
	{
		parent = this.transform.parent;
		this.transform.SetParent(null);
	}

	void Start()
	{
		target = GameObject.Find("point0");
	}

	void Update()
	{
		if(is_destroy)	// 파괴된 상태 = PLAYER가 삭제된 상태이므로 더이상 로직을 처리하지 않음
		{
			return;
		}

		if(parent == null)
		{
			is_destroy = true;
			Destroy(gameObject);
			return;
		}
		iTween.MoveUpdate(gameObject, iTween.Hash("x", target.transform.position.x, "y", target.transform.position.y + 1.5f, "time", 3));
	}
}
