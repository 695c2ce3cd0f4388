/*
 * Drives the battle menu on the main screen. A lock overlay stays up until the "battle_enabled"
 * preference exists, and the battle button toggles the fight and friend buttons, tracked by
 * _BattleOn. DoFightButton builds a fresh BattleData against a bot chosen by Main's matching. It
 * then either asks the server to enter battle or starts an offline battle, and finally calls
 * DoBattleButton to close the menu. The friend panel and duel chat are opened from here too.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Battle : MonoBehaviour
{
    public Button _FightButton;
    public Button _FriendButton;
    public GameObject _UIFriend;
    public GameObject _BattleLock;

    bool _BattleOn;

    void Start()
    {
        // Only the key's presence matters, not its value; DoEnabledBattle is what writes it.
        _BattleLock.gameObject.SetActive(!PlayerPrefs.HasKey("battle_enabled"));
        CloseUI();
        _UIFriend.SetActive(false);
    }

    public void CloseUI()
    {
        _BattleOn = false;
        _FightButton.gameObject.SetActive(false);
        _FriendButton.gameObject.SetActive(false);
        // Close is called only when the friend panel is active.
        bool isEnable = _UIFriend.activeSelf;
        if (isEnable)
        {
            _UIFriend.GetComponent<UIFriend>().Close();
        }
    }

    public void DoEnabledBattle()
    {
        PlayerPrefs.SetInt("battle_enabled", 1);
        _BattleLock.gameObject.SetActive(false);
    }

    public void DoBattleButton()
    {
        Main.instance.DoVibrateButton();

        // While locked, the button opens the lock prompt and leaves _BattleOn unchanged.
        if (PlayerPrefs.HasKey("battle_enabled")==false)
        {
            UITop ui_top = GameObject.Find("UITop").GetComponent<UITop>();
            ui_top.BattleLockOpen();
            return;
        }

        // Other control UIs are closed only when the menu opens, not when it closes.
        if (_BattleOn==false)
        {
            Main.instance.CloseAllControlUI();
        }    

        _BattleOn = !_BattleOn;

        _FightButton.gameObject.SetActive(_BattleOn);
        _FriendButton.gameObject.SetActive(_BattleOn);

        if(_BattleOn==true)
        {
            // The buttons start at zero scale and pop to full size over 0.25 s.
            _FightButton.transform.localScale = Vector3.zero;
            _FriendButton.transform.localScale = Vector3.zero;
            iTween.ScaleTo(_FightButton.gameObject, iTween.Hash("scale", Vector3.one, "EaseType", "EaseOutBack", "time", 0.25f));    
            iTween.ScaleTo(_FriendButton.gameObject, iTween.Hash("scale", Vector3.one, "EaseType", "EaseOutBack", "time", 0.25f));    
        }
    }

    public void DoFightButton()
    {
        print("try fight ");
        BotDB.BotEntry bot = Main.instance.Matching();
        Main.instance._RemoteBattle = new BattleData();
        Main.instance._RemoteBattle.enemy = User.NewBotUser("", "", bot.name, bot.rep);
        Main.instance._RemoteBattle.user = Main.instance._User;
        Main.instance._BattleType = "Bot";

        if (Main.instance.IsOnline())
        {
            Remote remote = TCP.GetRemote();
            if (remote != null)
            {
                string json = "\"mode\":\"offline\",\"user_id\":0";
                remote.GetPacket().SendData("cs_enter_battle", json);
            }
        }
        else
        {
            Main.instance.GoToOfflineBattle();
        }

        // The menu is open when this button is pressed, so this toggle sets _BattleOn back to
        // false and hides both buttons. It also vibrates again.
        DoBattleButton();
    }


    public void DoFriendOpen()
    {
        Main.instance.DoVibrateButton();

        bool isEnable = _UIFriend.activeSelf;
        // The same button opens the friend panel or closes it, depending on whether it is active.
        if (isEnable == false)
        {
            Main.instance.CloseAllControlUI();
            _UIFriend.SetActive(true);
            // The panel starts at 0.01 scale so the tween grows it to full size over 0.5 s.
            _UIFriend.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            iTween.ScaleTo(_UIFriend, iTween.Hash("scale", Vector3.one, "easetype", "EaseOutBack", "time", 0.5f));
            UIFriend uf = _UIFriend.GetComponent<UIFriend>();
            uf.Open();

            GameObject obj = GameObject.Find("Control");
            if (obj != null)
            {
                Control c = obj.GetComponent<Control>();
                c.InfoClose();
            }
        }
        else
        {
            UIFriend uf = _UIFriend.GetComponent<UIFriend>();
            uf.Close();
        }
    }

    public void DoDuel()
    {
        // The menu is toggled before the online check, so it closes even when the duel cannot
        // start.
        DoBattleButton();
        if (Main.instance.IsOnline() == false)
        {
            MSGBox.Open(MSGBox.Type.OK_CANCEL, "This feature is only available for facebook login.", Main.instance.DoExit, null, "Login");
            return;
        }
        

        // With no ChatFull object in the scene, nothing opens.
        GameObject obj = GameObject.Find("ChatFull");
        if (obj == null)
        {
            return;
        }

        UIChat chat = obj.transform.Find("Root").GetComponent<UIChat>();
        chat.Open();
    }
}
