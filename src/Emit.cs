/*
 * Lets the attached legacy emitter run for _Time seconds, then stops emission; does nothing
 * without an emitter.
 */
using UnityEngine;


public class Emit : MonoBehaviour
{
	public float _Time = 1.0f;	

	void Start()
	{
		EllipsoidParticleEmitter emitter = GetComponent<EllipsoidParticleEmitter>();
		if(emitter == null)
		{
			return;
		}
		Invoke("EmitStop", _Time);
	}
	
	private void EmitStop()
	{
		EllipsoidParticleEmitter emitter = GetComponent<EllipsoidParticleEmitter>();
		if(emitter == null)
		{
			return;
		}
		emitter.emit = false;
	}
}
