using UnityEngine;
using UnityEngine.UI;

public class Helper {
	// A copy of the template under the template's parent, named by user_id, with its Name, Text and
	// Rank children filled, active.
	public static GameObject DrawTemplate( GameObject template, int user_id, string name, int reputation, int channel, string msg ) {
		GameObject obj = GameObject.Instantiate( template );
		obj.transform.SetParent( template.transform.parent, false );
		obj.name = user_id.ToString();
		obj.transform.Find( "Name" ).GetComponent<Text>().text = name;
		obj.transform.Find( "Text" ).GetComponent<Text>().text = msg;
		obj.transform.Find( "Rank" ).GetComponent<Image>().sprite = Resources.Load<Sprite>( "Rank/" + Main.instance.RankMapString( reputation ) );
		obj.SetActive( true );
		return obj;
	}

	public static string GetCurrentBattleMode() {
		return Main.instance._BattleType;
	}
}
