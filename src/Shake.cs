/*
 * Shakes this object's position by _Amount for _Time seconds on start.
 */
using UnityEngine;

public class Shake : MonoBehaviour
{
	public Vector3 _Amount = Vector3.one;
	public float _Time = 1.0f;	

	void Start()
	{
		iTween.ShakePosition(gameObject, iTween.Hash("amount", _Amount, "time", _Time));
	}
}
