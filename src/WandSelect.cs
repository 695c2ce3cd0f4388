/*
 * On click, vibrates and sends this object's name, parsed as an integer, upward as BCSelectWand.
 */
using UnityEngine;

public class WandSelect : MonoBehaviour {
	public void OnClick() {
		Main.instance.DoVibrateButton();

		SendMessageUpwards ( "BCSelectWand", int.Parse( this.name ) );
	}
}
