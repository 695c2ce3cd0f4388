/*
 * Passes each physics collision on this object, with the object itself, to the assigned
 * CollisionHandler.
 */
using UnityEngine;

namespace DigitalRuby.PyroParticles
{
	public class FireCollisionForwardScript : MonoBehaviour
	{
		/// <summary>
		/// Collision handler to forward collision events to
		/// </summary>
		public ICollisionHandler CollisionHandler;

		public void OnCollisionEnter(Collision col)
		{
			CollisionHandler.HandleCollision(gameObject, col);
		}
	}
}
