/*
 * Plays each sound on its own temporary GameObject under the main camera. Both the AudioSource and
 * the string overloads end in the AudioClip overload, which returns null when sound is turned off
 * in Main or the clip is missing. Volume comes from a per-clip-name table and defaults to 1.0.
 * DestroySound fades a playing sound out before removing it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Keyed by clip name and filled in Start, so sounds played before Start use the default 1.0.
    /// </summary>
    Dictionary<string, float /*volume*/ > _SoundVolume = new Dictionary<string, float>();

    void Start()
    {
        _SoundVolume.Add( "start", 0.7f );
        _SoundVolume.Add( "Protego", 0.5f );
        _SoundVolume.Add( "Avada_Kedavra", 0.7f );
        _SoundVolume.Add( "sectumsempra_impact", 0.5f );
    }

    public GameObject AddSound( AudioSource source, bool auto_destroy = true )
    {
        if ( source == null )
        {
            return null;
        }

        return AddSound( source.clip, source.loop, auto_destroy );
    }

    public GameObject AddSound( string name, bool loop = false, bool auto_destroy = true )
    {
        if ( string.IsNullOrEmpty( name ) == true )
        {
            return null;
        }

        // Looks the name up under a "Sound" folder in Resources; a missing clip makes the next
        // overload return null.
        AudioClip clip = Resources.Load( "Sound/" + name ) as AudioClip;
        
        return AddSound( clip, loop, auto_destroy );
    }

    public GameObject AddSound( AudioClip clip, bool loop = false, bool auto_destroy = true )
    {
        if ( Main.instance.is_sound == false )
        {
            return null;
        }

        if ( clip == null )
        {
            return null;
        }

        float vol = 0;
        if ( _SoundVolume.TryGetValue( clip.name, out vol ) == false )
        {
            vol = 1.0f;
        }

        GameObject obj = new GameObject( clip.name );
        obj.transform.SetParent( Camera.main.transform );
        obj.transform.localPosition = Vector3.zero;

        AudioSource source = obj.AddComponent<AudioSource>();
        source.mute = false;
        source.clip = clip;
        source.loop = loop;
        source.volume = vol;

        source.Play();

        if ( auto_destroy == true )
        {
            // Removed once the clip has played through one time.
            Destroy( obj, clip.length );
        }

        return obj;
    }

    // sound used for Destroy
    public void DestroySound( GameObject obj )
    {
        if ( obj == null )
        {
            return;
        }

        obj.AddComponent<FadeAudio>();
        Destroy( obj, 0.25f );
    }
}
