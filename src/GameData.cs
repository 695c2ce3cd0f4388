/*
 * Offline saves kept in PlayerPrefs: the learned level and experience of each wand and spell, the
 * chosen wand and spell (1 when never saved) and the move-control slots ({2, 19, 10, 11} when
 * never saved).
 */
using UnityEngine;

public class GameData {
	public class Learn {
		public int lv;
		public float exp;
	}

	static string LearnKey( int wand, int spell ) {
		return "learn_wand" + wand + "_spell" + spell;
	}

	public static void SaveLearn( int wand, int spell, int lv, float exp ) {
		PlayerPrefs.SetInt( LearnKey( wand, spell ) + "_lv", lv );
		PlayerPrefs.SetFloat( LearnKey( wand, spell ) + "_exp", exp );
	}

	public static Learn LoadLearn( int wand, int spell ) {
		return new Learn() {
			lv = PlayerPrefs.GetInt( LearnKey( wand, spell ) + "_lv", 0 ),
			exp = PlayerPrefs.GetFloat( LearnKey( wand, spell ) + "_exp", 0 )
		};
	}

	public static void SaveSelectWand( int wand ) {
		PlayerPrefs.SetInt( "select_wand", wand );
	}

	public static int LoadSelectWand() {
		return PlayerPrefs.GetInt( "select_wand", 1 );
	}

	public static void SaveSelectSpell( int spell ) {
		PlayerPrefs.SetInt( "select_spell", spell );
	}

	public static int LoadSelectSpell() {
		return PlayerPrefs.GetInt( "select_spell", 1 );
	}

	public static void SaveMoveControl( int[] move ) {
		PlayerPrefs.SetString( "move_control", string.Join( ",", move ) );
	}

	public static int[] LoadMoveControl() {
		if ( !PlayerPrefs.HasKey( "move_control" ) ) {
			return new int[] { 2, 19, 10, 11 };
		}
		return System.Array.ConvertAll( PlayerPrefs.GetString( "move_control" ).Split( ',' ), int.Parse );
	}
}
