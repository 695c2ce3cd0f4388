/*
 * Shakes this object by up to _Pos for _Time seconds on start.
 */
using UnityEngine;

public class RandPos : MonoBehaviour
{
	public Vector3 _Pos = Vector3.zero;
	public float _Time = 1.0f;	

	void Start()
	{
		iTween.ShakePosition(gameObject, iTween.Hash("amount", _Pos, "time", _Time));
	}
}
