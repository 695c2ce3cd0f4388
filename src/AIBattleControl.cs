/*
 * Runs the computer opponent's side of a duel. Start binds to the enemy wand's Magic component and
 * fills the Player from the remote battle's enemy data. After AIStart, a coroutine picks and casts
 * spells until the battle ends: it shows each cast, waits, then DoSpell hands it to BattleManager
 * at the enemy's learned level. The DoRemote methods instead pass server-sent events to the same
 * Player and BattleManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;

public class AIBattleControl : MonoBehaviour
{
    public GameObject _Wand;
    private GameObject _ControlWand;
    private Magic _Magic;

    public Player _Player;
    public BattleManager _Battle;

    // Use this for initialization
    void Start ()
    {
        _ControlWand = _Wand.transform.Find("Root").gameObject;
        _Magic = _ControlWand.GetComponent<Magic>();

        _Magic.Register(OnDoomStart, OnDoomEnd);
    
        _Battle = GetComponent<BattleManager>();
        _Player.Init(Main.instance._RemoteBattle.enemy, Main.instance._RemoteBattle.enemy_status);
    }

    public void AIStart()
    {
        StartCoroutine(DoAttack());
    }

    IEnumerator DoAttack()
    {
        // Each cycle lasts spell_t seconds in total. For example, spell_t 2.0 and diff_cast_t 0.4
        // wait 1.6 s, show the casting, and cast 0.4 s later, so the player always gets a 0.3 to
        // 0.5 s warning.
        while (_Battle.IsEnd()==false)
        {
            float spell_t = Random.Range(0.5f, 3.0f);
            float diff_cast_t = Random.Range(0.3f, 0.5f);
            float cast_t = spell_t - diff_cast_t;

            yield return new WaitForSeconds(cast_t);

            int spell_idx;
            // If the target is casting anything other than -1 or 2, slot 0 is picked half the
            // time. Otherwise the odds are 20% slot 2, 40% slot 1 and 40% slot 3, since r runs
            // from 0 to 9999.
            if(_Player._Target.casting_id!=-1 && _Player._Target.casting_id!=2 && Random.Range(0,10000)<5000)
            {
                spell_idx = 0;
            }
            else  
            {
                float r = Random.Range(0, 10000);
                if (r < 2000)
                {
                    spell_idx = 2;
                }
                else if (r < 6000)
                {
                    spell_idx = 1;
                }
                else
                {
                    spell_idx = 3;
                }
            }

            // The chosen slot becomes an actual spell id through the enemy's move_control table.
            int spell_id = Main.instance._RemoteBattle.enemy.move_control[spell_idx];
            _Player.DoShowCasting(spell_id);
            yield return new WaitForSeconds(diff_cast_t);

            DoSpell(spell_id);
        }
        
    }

    void OnDoomStart(GameObject obj)
    {
        if (obj != null && obj == _Magic.GetObjectMagic()) 
        {
           
        }
    }

    void OnDoomEnd(GameObject obj)
    {
        if (obj != null && obj == _Magic.GetObjectMagic())
        {
            MagicBehaviour.MagicData d = obj.GetComponent<MagicBehaviour>().magic_data;
            if (d.en.move && !Main.instance.IsBattlePlayer())
                _Battle.DoHit(d.player, d.en);
        }
    }

    public void DoSpell(int spell_id)
    {
		// The casting display is cleared before the end check, so nothing is left showing once the
		// battle is over.
		_Player.DoClearCasting();
        if (_Battle.IsEnd())
        {
            return;
        }

		User u = Main.instance._RemoteBattle.enemy;
		// The spell level comes from the enemy's learned entry for its current wand.
		GameData.Learn ll = u.GetLearn(u.cur_wand, spell_id);

        _Battle.DoAttack(_Magic, _Player, spell_id, ll.lv, false);

    }

    public void DoRemoteSpell(int spell_id)
    {
        _Battle.DoRemoteAttack(_Magic, _Player, spell_id);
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

    public void Clear()
    {
    }
}
