/*
 * Detaches this object from its parent and optionally destroys it after _Time seconds.
 */
using UnityEngine;

public class Alone : MonoBehaviour
{
	public bool _IsLocal;
	public float _Time = -1f;

	private void Start()
	{
		transform.SetParent(null, _IsLocal);

		if(_Time > 0.0f)
		{
			Destroy(gameObject, _Time);
		}
	}
}
