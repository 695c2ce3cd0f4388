/*
 * Runs the top overlay: an exit dialog, a spell-level popup, a battle result panel, a battle-lock
 * notice and a fading mode label. Each panel opens from scale zero with a 0.5-second EaseOutBack
 * iTween. Each one closes by destroying any iTween on it and deactivating it. Update polls Escape
 * to toggle the exit dialog and drives the mode label's fade in and out. Closing the popup or
 * confirming the result may randomly show an interstitial ad, gated by cooldown values held in
 * Main.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UITop : MonoBehaviour
{
    public GameObject _Exit;
    public GameObject _Popup;
    public GameObject _Warn;
    public GameObject _Result;
    public GameObject _BattleLock;
    public Text _DisplayMode;
    bool _DisplayModeStart;

    // Use this for initialization
    void Start()
    {
        // Every panel starts hidden; each one is shown only by its open method or, for the exit
        // dialog, by Escape.
        _Exit.gameObject.SetActive(false);
        _Popup.SetActive(false);
        _Warn.SetActive(false);
        _Result.SetActive(false);
        _BattleLock.SetActive(false);
        _DisplayMode.gameObject.SetActive(false);
    }

    public void ExitOk()
    {
        Main.instance.DoVibrateButton();
        Main.instance.DoExit();
    }

    public void ExitCancel()
    {
        Main.instance.DoVibrateButton();

        iTween tween = _Exit.GetComponent<iTween>();
        if (tween)
        {
            GameObject.Destroy(tween);
        }
        _Exit.SetActive(false);

    }

    public void OpenPopup()
    {
        // The guard keeps an already open popup from restarting its animation or text.
        if (!_Popup.activeSelf)
        {
            _Popup.SetActive(true);
            // Starting at scale zero lets the tween grow the popup to full size.
            _Popup.transform.localScale = Vector3.zero;

            iTween.ScaleTo(_Popup, iTween.Hash("scale", Vector3.one, "easetype", "EaseOutBack", "time", 0.5f));

            // update text
            User curUser = Main.instance._User;
            MagicDB.MagicEntry spell = MagicDB.Get(curUser.cur_spell);

            string name = string.Empty;
            // With no spell entry or name, the text reads just ", get next level".
            if (spell != null && spell.name != null) {
                name = spell.name;
            }
            Text text = _Popup.transform.Find("Text").GetComponent<Text>();
            text.text = name + ", get next level";
        }
    }

    public void ClosePopup()
    {
        if (_Popup.activeSelf)
        {
            Main.instance.DoVibrateButton();

            iTween tween = _Popup.GetComponent<iTween>();
            if (tween)
            {
                GameObject.Destroy(tween);
            }
            _Popup.SetActive(false);


            // Integer Random.Range excludes the upper bound, so num lies in 1..9999, and values
            // below 3333 give 3332 chances in 9999, about one in three. An ad shows only while
            // cooldown_wand_ads is zero or below, and showing one sets it to 60.
            int num = UnityEngine.Random.Range(1, 10000);
            if (num < 3333 && Main.instance.cooldown_wand_ads <= 0.0f)
            {
                Main.instance.cooldown_wand_ads = 60.0f;
                Main.instance.GAds().DoShowInterstitial();
            }
        }
    }

    public void ResultOpen() {
        if (!_Result.activeSelf) {
            _Result.SetActive(true);
            _Result.transform.localScale = Vector3.zero;

            iTween.ScaleTo(_Result, iTween.Hash("scale", Vector3.one, "easetype", "EaseOutBack", "time", 0.5f));
        }
    }

    public void ResultOk() {
        Main.instance.DoVibrateButton();

        // num is in 1..9999, and below 2000 gives 1999 chances in 9999, about 20 percent. An ad
        // needs cooldown_ads at zero or below and sets it to 180. Exactly one branch runs, so when
        // an ad is shown OnBattleEnd is not called from here.
        int num = UnityEngine.Random.Range(1, 10000);
        if (num < 2000 && Main.instance.cooldown_ads <= 0.0f)
        {
            Main.instance.cooldown_ads = 180.0f;
            Main.instance.GAds().DoShowInterstitial();
        }
        else
        {
            Main.instance.OnBattleEnd();
        }
    }

    public void BattleLockOpen() {
        if (!_BattleLock.activeSelf) {
            _BattleLock.SetActive(true);
            _BattleLock.transform.localScale = Vector3.zero;

            iTween.ScaleTo(_BattleLock, iTween.Hash("scale", Vector3.one, "easetype", "EaseOutBack", "time", 0.5f));
        }
    }
    public void BattleLockOk() {
        Main.instance.DoVibrateButton();

        iTween tween = _BattleLock.GetComponent<iTween>();
        if (tween)
        {
            GameObject.Destroy(tween);
        }
        _BattleLock.SetActive(false);
    }

    public void DisplayMode(string mode, int status)
    {
        // Switching the label off and on again restarts it even if a previous fade is still
        // running.
        if (_DisplayMode.gameObject.activeSelf)
        {
            _DisplayMode.gameObject.SetActive(false);
        }
        // Status 1 reads ON and any other value OFF, so ("Sound", 0) shows "Sound: OFF".
        _DisplayMode.text = string.Format("{0}: {1}", mode, (status == 1 ? "ON" : "OFF"));
        Color color = _DisplayMode.color;
        // Alpha starts at zero and the start flag is set, so Update fades the label in before it
        // fades out.
        _DisplayMode.color = new Color(color.r, color.g, color.b, 0.0f);
        _DisplayMode.gameObject.SetActive(true);
        _DisplayModeStart = true;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!_Exit.activeSelf)
            {
                _Exit.SetActive(true);
                _Exit.transform.localScale = Vector3.zero;

                string text = string.Empty;

                // Only login and battle ask to exit, and wand asks to go home; other scenes show
                // an empty message.
                if (SceneManager.GetActiveScene().name.Equals("login") || SceneManager.GetActiveScene().name.Equals("battle"))
                {
                    text = "Do you want to Exit?";
                }
                else if(SceneManager.GetActiveScene().name.Equals("wand"))
                {
                    text = "Back to Home?";
                }
                Text txt = _Exit.transform.Find("Text").GetComponent<Text>();
                txt.text = text;

                iTween.ScaleTo(_Exit, iTween.Hash("scale", Vector3.one, "easetype", "EaseOutBack", "time", 0.5f));
            }
            else
            {
                // A second Escape while the dialog is open closes it instead.
                iTween tween = _Exit.GetComponent<iTween>();
                if (tween)
                {
                    GameObject.Destroy(tween);
                }
                _Exit.SetActive(false);
            }
        }

        if (_DisplayMode.gameObject.activeSelf)
        {
            Color color = _DisplayMode.color;
            // Alpha rises by deltaTime, so about one second to full. Once it passes 1 it is
            // clamped and the flag is cleared, then it falls for about another second. The label
            // hides when alpha goes below zero. At 60 fps each step is about 0.0167.
            if (color.a < 1.0f && _DisplayModeStart)
            {
                color.a += Time.deltaTime;
                if (color.a > 1.0f)
                {
                    color.a = 1.0f;
                    _DisplayModeStart = false;
                }
            }
            else
            {
                color.a -= Time.deltaTime;
                if (color.a < 0.0f)
                {
                    color.a = 0.0f;
                    _DisplayMode.gameObject.SetActive(false);
                }
            }
            _DisplayMode.color = color;
        }
    }
}
