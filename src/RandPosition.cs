/*
 * Places the object at a random local position inside the box between _PosStart and _PosEnd.
 */
using UnityEngine;
using System;

public class RandPosition: MonoBehaviour
{
	public Vector3 _PosStart = Vector3.zero;
	public Vector3 _PosEnd = Vector3.zero;

	void Start()
	{
		// Each axis rolls separately; for example, x from 0 to 2 with a roll of 0.25 gives 0.5.
		float nx = _PosStart.x + ((_PosEnd.x - _PosStart.x) * UnityEngine.Random.value);
		float ny = _PosStart.y + ((_PosEnd.y - _PosStart.y) * UnityEngine.Random.value);
		float nz = _PosStart.z + ((_PosEnd.z - _PosStart.z) * UnityEngine.Random.value);

		transform.localPosition = new Vector3(nx, ny, nz);
	}
}
