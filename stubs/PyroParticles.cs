// Stand-in for the DigitalRuby PyroParticles asset: only the collision handler interface that
// FireCollisionForwardScript forwards to.
using UnityEngine;

namespace DigitalRuby.PyroParticles
{
    public interface ICollisionHandler
    {
        void HandleCollision(GameObject obj, Collision col);
    }
}
