/*
 * Runs the friends panel: UpdateFriends rebuilds one row per entry of Main.instance.friend from a
 * hidden template. Each row is named with the friend's user_id. DoDelete and DoUserInfo take a row
 * object and parse that name to look the friend up again through GetFriendByUserID. Close stops
 * any running iTween and hides the panel, and IsOpen simply reports whether it is active. DoInvite
 * closes the panel and opens the chat UI, or offers a login when offline.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIFriend : MonoBehaviour {
    public GameObject _Friend;
    public GameObject _Root;
    private List<GameObject> _ObjectFriends = new List<GameObject>();

    public void Open()
    {
        // The template is hidden so only the clones made in UpdateFriends appear.
        _Friend.SetActive(false);
        UpdateFriends();
    }

    public bool IsOpen() {
        return gameObject.activeSelf;
    }

    public void UpdateFriends()
    {
        List<UserInfo> user = Main.instance.friend;
        // With no friend list, the method returns before clearing, so any existing rows stay as
        // they were.
        if (user == null)
            return;

        for (int i = 0; i < _ObjectFriends.Count; ++i)
        {
            if (_ObjectFriends[i] != null)
            {
                // DestroyImmediate removes the old rows at once, so they are not laid out beside
                // the new ones during this frame.
                DestroyImmediate(_ObjectFriends[i]);
            }
        }
        _ObjectFriends.Clear();

        for (int i = 0; i < user.Count; ++i)
        {
            UserInfo u = user[i];

            GameObject obj = GameObject.Instantiate(_Friend);
            // SetParent keeps world transform by default, so scale and position are reset to sit
            // the clone cleanly under the root.
            obj.transform.SetParent(_Root.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.SetActive(true);
            obj.name = u.user_id.ToString();


            Text txt_name = obj.transform.Find("Name").GetComponent<Text>();
            txt_name.text = u.name;

            obj.transform.Find("Delete").gameObject.SetActive(true);

            Text txt_rep = obj.transform.Find("Rep").GetComponent<Text>();
            // N0 adds group separators in the current culture, so 12345 shows as "Rep 12,345"
            // under English settings.
            txt_rep.text = "Rep " + u.reputation.ToString("N0");

            Image img_rank = obj.transform.Find("Rank").GetComponent<Image>();
            img_rank.sprite = Resources.Load<Sprite>("Rank/" + Main.instance.RankMapString(u.reputation));


            // The avatar arrives later through a callback. A destroyed Unity object compares equal
            // to null, so a row rebuilt away in the meantime is skipped.
            if (u.login_type.Equals("fb") && !string.IsNullOrEmpty(u.username)) {
                Main.instance.FB().RequestAvatar(u.username, (Texture2D v) => {
                    if (obj != null) {
                        Image img_avatar = obj.transform.Find("Avatar").GetComponent<Image>();
                        img_avatar.sprite = UnityEngine.Sprite.Create(v, new Rect(0f, 0f, v.width, v.height), new Vector2(0.5f, 0.5f));
                    }
                });
            }

            _ObjectFriends.Add(obj);
        }
    }

    public void DoInvite() {
        Main.instance.DoVibrateButton();
        Close();

        if (!Main.instance.IsOnline()) {
            // Offline players get a box whose "Login" choice calls DoExit.
            MSGBox.Open(MSGBox.Type.OK_CANCEL, "This feature is only available for facebook login.", Main.instance.DoExit, null, "Login");
            return;
        }

        // GameObject.Find only sees active objects, so without an active ChatFull the invite ends
        // after closing this panel.
        GameObject chat = GameObject.Find("ChatFull");
        if (chat == null) {
            return;
        }

        UIChat ui = chat.transform.Find("Root").GetComponent<UIChat>();
        ui.Open();
    }

    public void DoDelete(GameObject obj)
    {
        Main.instance.DoVibrateButton();
        UserInfo u = Main.instance.GetFriendByUserID(int.Parse(obj.name));
        if (u == null)
        {
            return;
        }

        // The confirmation action only sends the delete request when OK is pressed; no row is
        // removed here.
        int uid = u.user_id;

        Action ok = () =>
        {
            Remote remote = TCP.GetRemote();
            if (remote != null)
            {
                string data = string.Format("\"user_id\":{0}", uid);
                remote.GetPacket().SendData("cs_friend_delete", data);
            }
        };

        string msg = string.Format("delete {0}?", u.name);
        MSGBox.Open(MSGBox.Type.OK_CANCEL, msg, ok, null, "Ok");
    }

    public void DoUserInfo(GameObject obj) {
        Main.instance.DoVibrateButton();
        UserInfo user = Main.instance.GetFriendByUserID(int.Parse(obj.name));
        if (user == null) {
            return;
        }
        UIUserInfo.Open(user);
    }

    public void DoFriendClose()
    {
        Main.instance.DoVibrateButton();
        Close();
    }

    public void Close()
    {
        // Destroying the iTween stops an opening scale animation before the panel is hidden.
        iTween tween = gameObject.GetComponent<iTween>();
        if (tween) {
            GameObject.Destroy(tween);
        }
        gameObject.SetActive(false);
    }
}
