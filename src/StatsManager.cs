/*
 * Holds the stat formulas that scale HP, attack and rewards by reputation.
 */
using System;
using UnityEngine;

public class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Reputation is floored at 125: rep 80 counts as 125.
    /// </summary>
    static int GetCalRep( int rep )
    {
        return ( rep < 125 ? 125 : rep );
    }

    public static void BuildStats( User.Stats stats, int rep )
    {
        stats.hp_max = GetCalRep( rep );
        stats.st_max = 10;
    }

    public static float GetAttack( float power, int rep )
    {
        return power / 100.0f * GetCalRep( rep );
    }

    public static float GetDamage( float atk, float def_rate )
    {
        return atk - atk * ( def_rate / 100.0f );
    }

    /// <summary>
    /// r is 5% of the loser's reputation, at least 12.5. For lose_rep 1000, r is 50; the int
    /// Range(42, 50) excludes 50, so after +1 the reward is 43 to 50.
    /// </summary>
    public static int GetRepReward( int win_rep, int lose_rep )
    {
        float r = lose_rep * 0.05f;
        if ( r < 12.5f )
        {
            r = 12.5f;
        }

        return UnityEngine.Random.Range( Mathf.CeilToInt( r / 1.2f ), Mathf.CeilToInt( r ) ) + 1;
    }

    /// <summary>
    /// Int Range excludes its upper bound: below 250 gives 0 to 3, below 500 gives 3 to 5, below
    /// 5000 gives 5 to 10, otherwise 10.
    /// </summary>
    public static int GetLearnLevel( int rep )
    {
        if ( rep < 250 )
        {
            return UnityEngine.Random.Range( 0, 4 );
        }
        else if ( rep < 500 )
        {
            return UnityEngine.Random.Range( 3, 6 );
        }
        else if ( rep < 5000 )
        {
            return UnityEngine.Random.Range( 5, 11 );
        }
        return 10;
    }
}
