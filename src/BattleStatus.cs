/*
 * Plain data for a duel: timed stun, defence and reflect effects for each side, a participant's
 * id, info and stats, and the user and enemy pair with their statuses. IsYou checks an id against
 * the local user's id.
 */
using UnityEngine;

public class BattleStatus
{
    public float stun_time;
    public float def_rate;
    public float def_time;
    public float reflect_rate;
    public float reflect_time;
}

public class BattleUserData
{
    public int user_id;
    public UserInfo info;
    public User.Stats stats;
    public BattleStatus status;
}

public class BattleData 
{
    public User user;
    public User enemy;
    public BattleStatus user_status = new BattleStatus();
    public BattleStatus enemy_status = new BattleStatus();

    public bool IsYou(int user_id)
    {
        return user._Data.user_id == user_id;
    }
}
