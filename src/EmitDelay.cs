/*
 * Holds the attached legacy emitter off for _Time seconds, then starts emission; objects without
 * an emitter are left alone.
 */
using UnityEngine;


public class EmitDelay : MonoBehaviour
{
	public float _Time = 1.0f;	

	void Start()
	{
		EllipsoidParticleEmitter emitter = GetComponent<EllipsoidParticleEmitter>();
		if(emitter == null)
		{
			return;
		}
		emitter.emit = false;
		Invoke("EmitStop", _Time);
	}
	
	private void EmitStop()
	{
		EllipsoidParticleEmitter emitter = GetComponent<EllipsoidParticleEmitter>();
		if(emitter == null)
		{
			return;
		}
		emitter.emit = true;
	}
}
