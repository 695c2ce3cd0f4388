/*
 * Fills the enemy card from Main.instance._RemoteBattle.enemy: name, rep and rank sprite, plus an
 * avatar requested for fb logins with a non-empty id, which UpdateAvatar caches on the enemy and
 * shows as a full-texture, centre-pivot sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class BotProfile : MonoBehaviour {

	public Image _Avatar;
	public Text _TextName;
	public Text _TextRep;
	public Image _RankSign;

	public void Start () {
		User enemy = Main.instance._RemoteBattle.enemy;
		string type = enemy._Data.login_type;
		if (type.Equals ("fb")) {
			string fbid = enemy._Data.id;
			if (!string.IsNullOrEmpty (fbid)) {
				Main.instance.FB().RequestAvatar (fbid, UpdateAvatar);
			}
		}
		_TextName.text = enemy._Data.first_name;
		UpdateRep ();
	}

	public void UpdateAvatar(Texture2D tex) {
		if (_Avatar != null) {
			User enemy = Main.instance._RemoteBattle.enemy;
			if (tex != null) {
				enemy._Data.avatar = tex;
				_Avatar.sprite = Sprite.Create (tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); 
			}
		}
	}

	public void UpdateRep () {
		User enemy = Main.instance._RemoteBattle.enemy;
		// N0 adds group separators and no decimals, so 75000 shows as Rep 75,000 in an English
		// culture.
		_TextRep.text = "Rep " + enemy.rep.ToString ("N0");
		_RankSign.sprite = Resources.Load<Sprite> ("Rank/" + Main.instance.RankMapString(enemy.rep));
	}
}
