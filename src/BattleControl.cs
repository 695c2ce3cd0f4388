/*
 * Handles the local player's wand in a duel, on top of WandControl. DoStart fills the Player from
 * the battle's user data and swaps in the equipped wand model. While dragging, the casting display
 * shows the spell the drag direction selects. DoSpell handles the chosen spell in one of two ways.
 * In a player duel it checks the wand, stamina and stun, then sends only the spell id to the
 * server. Otherwise it attacks at once through BattleManager. The DoRemote methods apply
 * server-sent events to the same Player and BattleManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattleControl : WandControl
{
    public Player _Player;
    public BattleManager _Battle;

    public override void DoStart()
    {
        MoveControlMode(true);
        Main.instance.GAnalytics().LogScreen(SceneManager.GetActiveScene().name);
        magic.Register(OnDoomStart, OnDoomEnd);

        _Battle = GetComponent<BattleManager>();
        _Player.Init(Main.instance._RemoteBattle.user, Main.instance._RemoteBattle.user_status);

        UpdateDisplayWand(Main.instance._User.cur_wand);
    }

    void OnDoomStart(GameObject obj)
    {
        if (obj != null && obj == magic.GetObjectMagic())
        {
            
		}
    }

    void OnDoomEnd(GameObject obj)
    {

		if (obj != null && obj == magic.GetObjectMagic())
        {
            MagicBehaviour.MagicData d = obj.GetComponent<MagicBehaviour>().magic_data;
            if (d.en.move && !Main.instance.IsBattlePlayer())
                _Battle.DoHit(d.player, d.en);
		}
    }

    public override void DoButtonDown()
    {
    }

    public override void DoButtonUp()
    {
    }

    public override void DoSpell(int cmd, int spell_id)
    {
        _Player.DoClearCasting();
        if (_Battle.IsEnd())
        {
            return;
        }

        if (Main.instance.IsBattlePlayer())
        {
            // If the wand's magic is already mid-spell, the cast ends in DoBlinkCd and costs no
            // stamina.
            if (magic.IsSpell()==false)
            {
                User u = Main.instance._User;
                GameData.Learn ll = u.GetLearn(u.cur_wand, spell_id);
                // The cost falls as the learned level rises, using integer division. For example,
                // level 0 to 2 costs 5, level 3 to 5 costs 4, and level 9 costs 2.
                float use_point = 5 - (ll.lv / 3);

                if (_Player.IsSpell(use_point))
                {
                    // While stunned, no packet is sent and no stamina is spent.
                    if (_Player.IsStun() == false)
                    {
                        Remote remote = TCP.GetRemote();
                        if (remote != null)
                        {
                            // Only the spell id is sent; unlike the bot branch, no local attack is
                            // made here.
                            string json = $@"""spell_id"":{spell_id}";
                            remote.GetPacket().SendData("cs_battle_spell", json);
                        }

						_Player.DoUpdateSt(-use_point);
                    }
				}
                else
                {
                    // Without enough stamina, the DoBlinkSt path is taken and nothing is sent.
                    _Player.DoBlinkSt();
                }
            }
            else 
            {
				// if yours is magic casting, i will get stun
                _Player.DoBlinkCd();
            }

        }
        else
        {
            // Bot 

            User u = Main.instance._User;
            GameData.Learn ll = u.GetLearn(u.cur_wand, spell_id);

            // Bot battles resolve locally at the spell's learned level for the current wand.
            _Battle.DoAttack(magic, _Player, spell_id, ll.lv, false);
        }

    }

    public void DoRemoteSpell(int spell_id)
    {
        _Battle.DoRemoteAttack(magic, _Player, spell_id);
    }

    public void DoRemoteUpdateStatus(BattleStatus status)
    {
        _Player.UpdateStatus(status);
    }

    public void DoRemoteUpdateHP(int hp)
    {
        _Player.DoSetHp(hp);
    }

    public void DoRemoteBattleHit(int damage)
    {
        _Battle.DoRemoteHit(_Player,damage);
    }

    public void DoRemoteBattleExpel()
    {
        _Player.DoExpel();
    }

    void UpdateDisplayWand(int id)
    {
        WandDB.WandEntry w = WandDB.Get(id);
        if (w == null)
        {
            return;
        }

        // Old wand models are removed so only the new one stays under control_wand. Destroy takes
        // effect at the end of the frame.
        foreach (Transform child in control_wand.transform)
        {
            Destroy(child.gameObject);
        }

        // The prefab is loaded from Resources/Wand by the entry's name, then reset to the parent's
        // origin, scale and rotation.
        GameObject wand = MonoBehaviour.Instantiate(Resources.Load("Wand/" + w.name)) as GameObject;
        wand.name = this.name;
        wand.transform.SetParent(control_wand.transform);
        wand.transform.localPosition = Vector3.zero;
        wand.transform.localScale = Vector3.one;
        wand.transform.localRotation = Quaternion.identity;
    }

    public void Clear()
    {
    }

    // 이동 드래그
    public override void OnDragBegin()
    {
    }

    public override void OnDrag()
    {

        Vector3 diff = GetDiff();
        diff = diff.normalized;

        // A negative index means the direction selects no slot, so the display is cleared. A slot
        // whose move_control value is 0 or less leaves the current display unchanged.
        int idx = GetDirSpellIndex(diff);
        if (idx >= 0)
        {           
            User u = Main.instance._User;
            if (u.move_control[idx] > 0)
            {
                _Player.DoShowCasting(u.move_control[idx]);
            }
        }
        else
        {
            _Player.DoClearCasting();
        }
    }

    public override void OnDragEnd()
    {
    }
}
