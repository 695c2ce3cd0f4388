/*
 * Flies this object from its _Path marker to point0 over one second while scaling it to unit size.
 */
using UnityEngine;

public class Trophy: MonoBehaviour
{
	public GameObject _Path;

	void Start()
	{
		GameObject Point = GameObject.Find("point0");

		iTween.MoveTo(gameObject, iTween.Hash("path", new Vector3[]{_Path.transform.position, Point.transform.position}, "time", 1, "easetype", "easeOutSine"));
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 1));
	}
}
