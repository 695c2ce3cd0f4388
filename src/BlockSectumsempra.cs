/*
 * Removes this whole object as soon as BSShield is called.
 */
using UnityEngine;

public class BlockSectumsempra: MonoBehaviour
{
    public void BSShield()
    {
        Destroy(gameObject);
    }
}
