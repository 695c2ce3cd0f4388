using UnityEngine;


public class EmitDelay : MonoBehaviour
{
	public float _Time = 1.0f;	

	void Start()
	{
		EllipsoidParticleEmitter collider = GetComponent<EllipsoidParticleEmitter>();
		if(collider == null)
		{
			return;
		}
		collider.emit = false;
		Invoke("EmitStop", _Time);
	}
	
	private void EmitStop()
	{
		EllipsoidParticleEmitter collider = GetComponent<EllipsoidParticleEmitter>();
		if(collider == null)
		{
			return;
		}
		collider.emit = true;
	}
}
