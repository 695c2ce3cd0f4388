/*
 * UserInfo is a plain record of another player. UIUserInfo.Open fills the Info panel under UITop
 * with that player's name, rank, reputation and avatar, then pops it open. Each call rewires the
 * Fight, Fight2, Add and Close buttons for the given player. Fight starts a bot battle against a
 * copy of this player and tells the server. Fight2 sends a battle request and Add sends a friend
 * request; every button closes the panel through DoClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserInfo {
    public int user_id;
    public string login_type;
    public string username;
    public string name;
    public int reputation;
}

public class UIUserInfo : MonoBehaviour
{
    public static void Open(UserInfo info) {
        // GameObject.Find needs UITop active, while transform.Find also reaches the Info child
        // when it is hidden.
        GameObject root = GameObject.Find("UITop");
        GameObject ui = root.transform.Find("Info").gameObject;

        Text txt_name = ui.transform.Find("Profile/User/Name").GetComponent<Text>();
        txt_name.text = info.name;

        Image img_rank = ui.transform.Find("Profile/User/Rank").GetComponent<Image>();
        img_rank.sprite = Resources.Load<Sprite>("Rank/" + Main.instance.RankMapString(info.reputation));

        Text txt_rep = ui.transform.Find("Profile/Rep").GetComponent<Text>();
        txt_rep.text = "Rep " + info.reputation.ToString("N0");

        Image img = ui.transform.Find("Profile/Avatar").GetComponent<Image>();
        // The default avatar shows first and is replaced if a Facebook texture arrives. The
        // callback checks img because the panel may be destroyed by then.
        img.sprite = Resources.Load<Sprite>("avatar");
        if (info.login_type.Equals("fb") && !string.IsNullOrEmpty(info.username)) {

            Main.instance.FB().RequestAvatar(info.username, (Texture2D tex) => {
                if (img != null && tex != null) {
                    img.sprite = UnityEngine.Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
            });
        }

        Button btn_fight = ui.transform.Find("Fight").GetComponent<Button>();
        // Only the presence of the battle_enabled key matters; its value is never read.
        btn_fight.transform.Find("Locked").gameObject.SetActive(!PlayerPrefs.HasKey("battle_enabled"));
        // The panel is reused, so old listeners are removed first. Otherwise each Open would stack
        // handlers, and one click would act for every player shown before.
        btn_fight.onClick.RemoveAllListeners();
        btn_fight.onClick.AddListener(() => {
            Main.instance.DoVibrateButton();

            if (!PlayerPrefs.HasKey("battle_enabled"))
            {
                UITop uiTop = GameObject.Find("UITop").GetComponent<UITop>();
                uiTop.BattleLockOpen();
                return;
            }

            Main.instance._RemoteBattle = new BattleData();
            // The bot copies the player's rep, so its learn levels and stats follow from it;
            // username is passed as the bot's id.
            Main.instance._RemoteBattle.enemy = User.NewBotUser(info.login_type, info.username, info.name, info.reputation);
            Main.instance._RemoteBattle.user = Main.instance._User;
            Main.instance._BattleType = "PlayerBot";

            Remote remote = TCP.GetRemote();
            if (remote != null)
            {
                // The payload reads "mode":"offline","user_id":42 for user 42.
                string data = string.Format("\"mode\":\"{0}\",\"user_id\":{1}", "offline", info.user_id);
                remote.GetPacket().SendData("cs_enter_battle", data);
            }

            DoClose(ui);
        });
        // Both fight buttons are disabled on the player's own profile.
        btn_fight.interactable = Main.instance._User._Data.user_id != info.user_id;
        


        Button btn_fight2 = ui.transform.Find("Fight2").GetComponent<Button>();
        btn_fight2.transform.Find("Locked").gameObject.SetActive(!PlayerPrefs.HasKey("battle_enabled")); 
        btn_fight2.onClick.RemoveAllListeners();
        btn_fight2.onClick.AddListener(()=> {
            Main.instance.DoVibrateButton();


            if (!PlayerPrefs.HasKey("battle_enabled"))
            {
                UITop uiTop = GameObject.Find("UITop").GetComponent<UITop>();
                uiTop.BattleLockOpen();
                return;
            }

            Remote remote = TCP.GetRemote();
            if (remote != null)
            {
                string data = string.Format("\"user_id\":{0}", info.user_id);
                remote.GetPacket().SendData("cs_battle_request", data);
            }

            DoClose(ui);
        });
        btn_fight2.interactable = Main.instance._User._Data.user_id != info.user_id;

        Button btn_add = ui.transform.Find("Add").GetComponent<Button>();
        btn_add.onClick.RemoveAllListeners();
        btn_add.onClick.AddListener(() => {
            Main.instance.DoVibrateButton();

            Remote remote = TCP.GetRemote();
            if (remote != null)
            {
                string data = string.Format("\"user_id\":{0}", info.user_id);
                remote.GetPacket().SendData("cs_friend_request", data);
            }
            DoClose(ui);
        });
        // Add appears only for someone who is neither a friend already nor the player.
        btn_add.gameObject.SetActive(Main.instance.GetFriendByUserID(info.user_id) == null && Main.instance._User._Data.user_id != info.user_id);

        Button btn_cancel = ui.transform.Find("Close").GetComponent<Button>();
        btn_cancel.onClick.RemoveAllListeners();
        btn_cancel.onClick.AddListener(() => {
            Main.instance.DoVibrateButton();

            DoClose(ui);
        });

        // An already open panel only gets new contents, without replaying the opening tween.
        if (!ui.activeSelf)
        {
            ui.gameObject.SetActive(true);
            ui.transform.localScale = Vector3.zero;
            iTween.ScaleTo(ui.gameObject, iTween.Hash("scale", Vector3.one, "easetype", "EaseOutBack", "time", 0.5f));
        }
    }

    /// <summary>
    /// Stops any opening tween, then hides the panel.
    /// </summary>
    static void DoClose(GameObject obj) {
        iTween tween = obj.GetComponent<iTween>();
        if (tween)
        {
            GameObject.Destroy(tween);
        }
        obj.SetActive(false);
    }
}
