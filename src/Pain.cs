/*
 * Sets the Animator's pain flag once, when the object starts.
 */
using UnityEngine;

public class Pain : MonoBehaviour
{
	void Start()
	{
		DoPain();
	}

	private void DoPain()
	{
		Animator ani = GetComponent<Animator>();
		ani.SetBool("pain", true);
	}
}
