using UnityEngine;


public class Emit : MonoBehaviour
{
	public float _Time = 1.0f;	

	void Start()
	{
		EllipsoidParticleEmitter collider = GetComponent<EllipsoidParticleEmitter>();
		if(collider == null)
		{
			return;
		}
		Invoke("EmitStop", _Time);
	}
	
	private void EmitStop()
	{
		EllipsoidParticleEmitter collider = GetComponent<EllipsoidParticleEmitter>();
		if(collider == null)
		{
			return;
		}
		collider.emit = false;
	}
}
