/*
 * Runs a collapsible settings menu with sound and vibrate toggles plus achievement and leaderboard
 * buttons. DoSetting flips the menu open or closed, and every other handler returns at once while
 * it is closed. Toggle changes update Main, store an opt-out key in PlayerPrefs and report the
 * mode to UITop. The achievement and leaderboard buttons show Google Play Games screens, signing
 * in first when needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Setting : MonoBehaviour
{
    public Toggle _Sound;
    public Toggle _Vibrate;

    [SerializeField]
    Button _Achievement;

    [SerializeField]
    Button _Leaderboard;

    bool _SettingOn = false;

    /// <summary>
    /// _SettingOn is still false here, so if assigning isOn fires the toggles' change handlers,
    /// DoSound and DoVibrate return without saving or vibrating.
    /// </summary>
    void Start()
    {
        _Sound.isOn = Main.instance.is_sound;
        _Vibrate.isOn = Main.instance.is_vibrate;

        CloseUI();
    }

    public void CloseUI()
    {
        _SettingOn = false;

        _Vibrate.gameObject.SetActive( _SettingOn );
        _Sound.gameObject.SetActive( _SettingOn );
        _Achievement.gameObject.SetActive( _SettingOn );
        _Leaderboard.gameObject.SetActive( _SettingOn );
    }

    /// <summary>
    /// Opening closes the other control UI first and then pops the four controls in from scale zero
    /// with EaseOutBack over 0.25 s; closing hides them at once.
    /// </summary>
    public void DoSetting()
    {
        Main.instance.DoVibrateButton();

        if ( _SettingOn == false )
        {
            Main.instance.CloseAllControlUI();
        }

        _SettingOn = !_SettingOn;

        _Vibrate.gameObject.SetActive( _SettingOn );
        _Sound.gameObject.SetActive( _SettingOn );
        _Achievement.gameObject.SetActive( _SettingOn );
        _Leaderboard.gameObject.SetActive( _SettingOn );

        if ( _SettingOn == true )
        {
            _Vibrate.transform.localScale = Vector3.zero;
            _Sound.transform.localScale = Vector3.zero;
            _Achievement.transform.localScale = Vector3.zero;
            _Leaderboard.transform.localScale = Vector3.zero;

            iTween.ScaleTo( _Vibrate.gameObject, iTween.Hash( "scale", Vector3.one, "EaseType", "EaseOutBack", "time", 0.25f ) );
            iTween.ScaleTo( _Sound.gameObject, iTween.Hash( "scale", Vector3.one, "EaseType", "EaseOutBack", "time", 0.25f ) );
            iTween.ScaleTo( _Achievement.gameObject, iTween.Hash( "scale", Vector3.one, "EaseType", "EaseOutBack", "time", 0.25f ) );
            iTween.ScaleTo( _Leaderboard.gameObject, iTween.Hash( "scale", Vector3.one, "EaseType", "EaseOutBack", "time", 0.25f ) );
        }
    }

    public void DoVibrate( Toggle tog )
    {
        if ( _SettingOn == false )
        {
            return;
        }

        Main.instance.DoVibrateButton();

        Main.instance.is_vibrate = tog.isOn;
        if ( Main.instance.is_vibrate )
        {
            // On is stored as an absent key and off as the key set to 1, so a fresh install starts
            // with vibration on.
            PlayerPrefs.DeleteKey( "no_vibrate" );
        }
        else
        {
            PlayerPrefs.SetInt( "no_vibrate", 1 );
        }
        UITop ui = GameObject.Find( "UITop" ).GetComponent<UITop>();
        ui.DisplayMode( "Vibrate", ( tog.isOn ? 1 : 0 ) );
    }

    public void DoSound( Toggle tog )
    {
        if ( _SettingOn == false )
        {
            return;
        }

        Main.instance.DoVibrateButton();

        Main.instance.is_sound = tog.isOn;
        if ( Main.instance.is_sound )
        {
            // Same scheme as vibration: no "no_sound" key means sound is on.
            PlayerPrefs.DeleteKey( "no_sound" );
        }
        else
        {
            PlayerPrefs.SetInt( "no_sound", 1 );
        }
        // Mutes or unmutes every AudioSource that exists now; SoundManager creates none while
        // sound is off.
        AudioSource[] sources = FindObjectsOfType<AudioSource>();
        foreach ( AudioSource i in sources )
        {
            i.mute = !Main.instance.is_sound;
        }
        UITop ui = GameObject.Find( "UITop" ).GetComponent<UITop>();
        ui.DisplayMode( "Sound", ( tog.isOn ? 1 : 0 ) );
    }

    public void DoAchievement()
    {
        if ( _SettingOn == false )
        {
            return;
        }

        Main.instance.DoVibrateButton();

        // When not signed in, login runs first and the achievements screen appears only if it
        // succeeds; a failed login does nothing.
        DRAVIRIO.GPGS gpgs = Main.instance.GPGS();

        if ( gpgs.IsAuthenticate() == true )
        {
            gpgs.ShowAchievement();
        }
        else
        {
            gpgs.Login( ( success ) =>
             {
                 if ( success == true )
                 {
                     gpgs.ShowAchievement();
                 }
             } );
        }
    }

    public void DoLeaderboard()
    {
        if ( _SettingOn == false )
        {
            return;
        }

        Main.instance.DoVibrateButton();

        // Same sign-in-then-show flow as DoAchievement, for the leaderboard.
        DRAVIRIO.GPGS gpgs = Main.instance.GPGS();

        if ( gpgs.IsAuthenticate() == true )
        {
            gpgs.ShowLeaderboard();
        }
        else
        {
            gpgs.Login( ( success ) =>
            {
                if ( success == true )
                {
                    gpgs.ShowLeaderboard();
                }
            } );
        }
    }
}
