/*
 * Runs one battle: a timed countdown of sprite clones sets _BattleStart, which the hit handlers
 * check before they act. Local attacks spend stamina, set a cooldown from MagicDB and may resolve
 * a hit at once, while remote attacks and hits arrive already decided. When a player dies, DoEnd
 * reports the result to the server online, or shows the result panel and clears the flag offline.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class BattleManager : MonoBehaviour {

	/// <summary>
	/// True only from the end of the countdown until DoEndBattle; IsEnd and both hit handlers read
	/// it.
	/// </summary>
	private bool _BattleStart;
	public Image _CountDown;

	protected void Start () {
		// The template stays hidden, and AddText shows clones of it instead, so each clone has to
		// be activated itself.
		_CountDown.gameObject.SetActive (false);
		// Battle players only announce readiness here; the countdown starts here only when
		// IsBattlePlayer is false.
		if (Main.instance.IsBattlePlayer ()) {
			Remote remote = TCP.GetRemote ();
			if (remote != null) {
				remote.GetPacket ().SendData ("cs_battle_ready", string.Empty);
			}
		} else {
			DoBattleStart ();
		}
	}

	public void DoBattleStart () {
		StartCoroutine (DoCountDown (() => {
			_BattleStart = true;
			if(!Main.instance.IsBattlePlayer()){
				AIBattleControl aibattleControl = GetComponent<AIBattleControl>();
				aibattleControl.AIStart();
			}
			if(!PlayerPrefs.HasKey("battle_tutor_move")) {
				Tutor.ResetTutorMove();
				PlayerPrefs.SetInt("battle_tutor_move", 1);
			}
			Tutor.Check();
		}));
	}

	/// <summary>
	/// Timeline: 3 at 0 s, 2 at 0.85, 1 at 1.35, the 3_4 sprite at 1.6, start at 2.85, and the
	/// callback at 3.7 seconds.
	/// </summary>
	IEnumerator DoCountDown (System.Action callback) {
		Main.instance.Sound().AddSound("tick", false, true);
		AddText("3", "easeOutBack", Vector3.zero, Vector3.one, 0.85f);
		yield return new WaitForSeconds (0.85f);
		Main.instance.Sound().AddSound("tick", false, true);
		AddText("2", "easeOutBack", Vector3.zero, Vector3.one, 0.5f);
		yield return new WaitForSeconds (0.5f);
		Main.instance.Sound().AddSound("tick2", false, true);
		GameObject go = AddText("1", "easeOutBack", Vector3.zero, Vector3.one, 1.5f);
		// The 1 sprite shrinks to zero over its last half second, finishing just as its 1.5 second
		// lifetime ends.
		iTween.ScaleTo (go, iTween.Hash (
			"scale", Vector3.zero,
			"easetype", "easeInBack",
			"time", 0.5f,
			"delay", 1.0f
		));
		yield return new WaitForSeconds (0.25f);
		AddText("3_4", "easeOutBack", new Vector3(100,0,0), Vector3.one, 0.85f);
		yield return new WaitForSeconds (0.1f);
		Main.instance.Sound().AddSound("tick", false, true);
		yield return new WaitForSeconds (1.15f);
		AddText("start", "easeOutElastic", Vector3.zero, Vector3.one, 0.85f);
		Main.instance.Sound().AddSound("start", false, true);
		yield return new WaitForSeconds (0.85f);
		if (callback != null) {
			callback ();
		}
	}

	/// <summary>
	/// Clones the template under the same parent at offset mod, grows it from zero to scale over
	/// 0.5 s, and destroys it after des_t seconds; the clone is returned so a caller can add more
	/// tweens.
	/// </summary>
	private GameObject AddText(string t, string ease_type, Vector3 mod, Vector3 scale, float des_t) {
		GameObject count_down = Instantiate (_CountDown.gameObject);
		count_down.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("CountDown/" + t);
		count_down.transform.SetParent (_CountDown.transform.parent);
		count_down.transform.localPosition = mod;
		count_down.transform.localScale = Vector3.zero;
		count_down.SetActive (true);
		iTween.ScaleTo (count_down, iTween.Hash (
			"scale", scale,
			"easetype", ease_type,
			"time", 0.5f
		));
		Destroy (count_down, des_t);
		return count_down;
	}

	public bool IsEnd () {
		return !_BattleStart;
	}

	public void DoAttack(Magic magic, Player player, int spell_id, int spell_level, bool is_cast) {
		if (!magic.IsSpell()) {
			// Integer division: levels 0-2 cost 5, levels 3-5 cost 4, levels 6-8 cost 3.
			float sp_cost = 5 - spell_level / 3;
			if (player.IsSpell (sp_cost)) {
				if (!player.IsStun()) {
					bool success = magic.Doom (spell_id, spell_level, is_cast, player);
					magic.TryDestroyMagic (false);
					player.DoShowSpell (spell_id);
					player.DoUpdateSt (-sp_cost);
					// A failed Doom takes the cooldown of entry 0 rather than the spell's own, and
					// a positive battle_time overrides time.
					int dbid = 0;
					if (success) {
						dbid = spell_id;
					}
					MagicDB.MagicEntry en = MagicDB.Get(dbid);
					float cd = en.time;
					if (en.battle_time > 0) {
						cd = en.battle_time;
					}
					player.DoUpdateCd (cd);
					// Entries with move set skip the immediate hit.
					if (!en.move) {
						DoHit (player, en);
					}
				} else {
					// You cannot attack now.
				}
			} else {
				player.DoBlinkSt ();
			}
		} else {
			player.DoBlinkCd ();
		}
	}

	public void DoRemoteAttack(Magic magic, Player player, int spell_id) {
		magic.RemoteDoom (spell_id, false, player);
		magic.TryDestroyMagic (false);
		player.DoShowSpell (spell_id);
		int dbid = 0;
		// Ids of zero or below fall back to entry 0.
		if (spell_id > 0) {
			dbid = spell_id;
		}
		MagicDB.MagicEntry en = MagicDB.Get(dbid);
		float cd = en.time;
		if (en.battle_time > 0) {
			cd = en.battle_time;
		}
		player.DoUpdateCd (cd);
	}

	/// <summary>
	/// Ignored before the countdown ends and after DoEndBattle; any positive value plays the hurt
	/// reaction once.
	/// </summary>
	public void DoRemoteHit (Player player, int value) {
		if (player == null || !_BattleStart) {
			return;
		}
		if (value > 0) {
            player.DoHurt();
		}
	}

    public void DoHit(Player player, MagicDB.MagicEntry en) {
		if (player == null || !_BattleStart) {
			return;
		}
        player.DoAttack(en.power, en.action);
		// Target death is checked first, so if both die the attacker wins.
		if (player._Target.IsDead ()) {
            DoEnd(player);
		} else if(player.IsDead()) {
			DoEnd(player._Target);
		}
	}

	/// <summary>
	/// Online, the result goes out as a brace-less JSON fragment, e.g.
	/// "enemy_rep":5000,"enemy_win":0 when the local user won; _BattleStart is left unchanged on
	/// that path.
	/// </summary>
	public void DoEnd (Player winner) {
		User user = Main.instance._User;
		if (Main.instance.IsOnline()) {
			string jsdata;
			if (winner.GetUser ().Equals (user)) {
				jsdata = string.Format (
					"\"enemy_rep\":{0},\"enemy_win\":{1}",
					Main.instance._RemoteBattle.enemy.rep, 0
				);
			} else {
				jsdata = string.Format (
					"\"enemy_rep\":{0},\"enemy_win\":{1}",
					Main.instance._RemoteBattle.enemy.rep, 1
				);
			}
			TCP.GetRemote ().GetPacket ().SendData ("cs_battle_success", jsdata);
		}else {
			string message = string.Empty;
			if (winner.GetUser().Equals(user)) {
				message = "You Win !!";
			}else{
				message = "You Lose.. need more practice";
			}
			Main.instance.GAnalytics().LogEvent ("Battle", "End", Helper.GetCurrentBattleMode(), 0);
			var script_Top = GameObject.Find("UITop").GetComponent<UITop>();
			script_Top.transform.Find("Result/Text").GetComponent<Text>().text = message;
			script_Top.ResultOpen();
			// Clearing the flag makes later DoHit and DoRemoteHit calls return early.
			DoEndBattle();
		}
	}

	public void DoEndBattle () {
		_BattleStart = false;
	}
}
