/*
 * Plays _Sound once, without looping, through the main sound manager _Delay seconds after Start.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    public AudioClip _Sound;
    public float _Delay;

    void Start()
    {
        Invoke( "DoPlaySound", _Delay );
    }

    void DoPlaySound()
    {
        Main.instance.Sound().AddSound( _Sound, false, true );
    }
}
