/*
 * Clicking vibrates, then sends BCSelectMagic upward with this GameObject's name parsed as an
 * integer.
 */
using UnityEngine;

public class MagicSelect : MonoBehaviour {
  public void OnClick()
  {
    Main.instance
        .DoVibrateButton();
    SendMessageUpwards("BCSelectMagic", int.Parse(name));
  }
}
