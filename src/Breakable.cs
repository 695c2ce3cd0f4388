/*
 * After a short delay, starts an optional emitter and throws each child outward from a pivot along
 * a springy two-point path.
 */
using UnityEngine;

public class Breakable : MonoBehaviour
{
	public GameObject _Point = null;
	public GameObject _Effect = null;

    Vector3 pivot = Vector3.zero;

	void Start()
	{
		if(_Point != null)
		{
			pivot = _Point.transform.localPosition;
		}
		Invoke("DoBreakable", 0.25f);
	}

	private void DoBreakable()
	{
		if(_Effect != null)
		{
			EllipsoidParticleEmitter emitter = _Effect.GetComponent<EllipsoidParticleEmitter>();
			emitter.emit = true;
		}

		foreach(Transform child in transform)
		{
			// Example: a child at (1,0,0) with the pivot at the origin gets the path points
			// (6,0,0), then (9,-1.5,3).
			Vector3 direction = child.localPosition - pivot;
			Vector3 vector = direction * 6;
			Vector3[] path = new Vector3[2]{vector, new Vector3((vector.x + (direction.x * 3)), vector.y - 1.5f, vector.z + 3)};
			 
			iTween.MoveTo(child.gameObject, iTween.Hash("path", path, "easetype", "spring", "time", 2.0f));
		}
	}
}
