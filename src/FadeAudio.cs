/*
 * Ramps the attached AudioSource volume linearly from full to silence over a quarter second.
 */
using UnityEngine;

public class FadeAudio : MonoBehaviour
{
    float t;
    float max = 0.25f;

    void Start()
    {
        t = max;
    }

    void Update()
    {
        t -= Time.deltaTime;

        if ( t < 0 )
        {
            return;
        }

        AudioSource source = GetComponent<AudioSource>();
        if ( source != null )
        {
            // After 0.1 s, t is 0.15, giving volume 0.6.
            source.volume = t / max;
        }
    }
}
