/*
 * Shows the local player's name, reputation, rank sign and avatar. Start requests a Facebook
 * avatar asynchronously, and UpdateAvatar stores the texture in User._CacheAvatar and the user's
 * data. UpdateRep rereads rep and can be called again after it changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserProfile : MonoBehaviour {
    public Image _Avatar;
    public Text _TextName;
    public Text _TextRep;
    public Image _RankSign;

    public void Start() {
        User user = Main.instance._User;
        if (user._Data.login_type.Equals("fb") && !string.IsNullOrEmpty(user._Data.id)) {
            Main.instance.FB().RequestAvatar(user._Data.id, (Texture2D tex) => {
                UpdateAvatar(tex);
            });
        }

        _TextName.text = user._Data.first_name;
        UpdateRep();
    }

    public void UpdateAvatar(Texture2D tex) {
        if (_Avatar != null) {
            User user = Main.instance._User;

            // A null texture leaves the current sprite and caches unchanged.
            if (tex != null) {
                User._CacheAvatar = tex;
                user._Data.avatar = tex;
                _Avatar.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
        }
    }

    public void UpdateRep()
    {
        User user = Main.instance._User;

        _TextRep.text = "Rep " + user.rep.ToString("N0");

        _RankSign.sprite = Resources.Load<Sprite>("Rank/" + Main.instance.RankMapString(user.rep));
    }
}
