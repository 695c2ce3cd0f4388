/*
 * Reuses one popup found in the scene at UITop/Warn: Open refills its text, button label and click
 * handlers on every call, and scales it in with iTween only when it is hidden. Each button
 * vibrates, runs its optional callback, then DoClose hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MSGBox : MonoBehaviour
{
  public enum Type {
    OK,
    OK_CANCEL
  }

  public static void Open(MSGBox.Type type, string message, System.Action ok_callback = null, System.Action cancel_callback = null, string ok_text = "Ok") {
    var top = GameObject.Find("UITop");
    var background = top.transform.Find("Warn").gameObject;

    var text = background.transform.Find("Text").GetComponent<Text>();
    text.text = message;

    var ok = background.transform.Find("Ok").GetComponent<Button>();
    ok.transform.Find("Text").GetComponent<Text>().text = ok_text;

    var okRect = ok.GetComponent<RectTransform>();
    // OK sits at x 0 when it is alone and at x 67 when Cancel is shown beside it.
    okRect.anchoredPosition = new Vector2(type == Type.OK ? 0 : 67, okRect.anchoredPosition.y);

    // The buttons are reused across calls, so old handlers must be cleared or earlier callbacks
    // would fire as well.
    ok.onClick.RemoveAllListeners();
    ok.onClick.AddListener(() => {
      Main.instance.DoVibrateButton();

      if (ok_callback != null)
        ok_callback();

      DoClose(background);
    });

    var cancel = background.transform.Find("Cancel").GetComponent<Button>();
    cancel.gameObject.SetActive(type == Type.OK_CANCEL);

    cancel.onClick.RemoveAllListeners();
    cancel.onClick.AddListener(() =>{
      Main.instance.DoVibrateButton();

      if (cancel_callback != null)
        cancel_callback();

      DoClose(background);
    });

    // Calling Open on a panel that is already visible swaps its content without replaying the
    // scale-in.
    if (!background.activeSelf) {
      background.gameObject.SetActive(true);
      background.transform.localScale = Vector3.zero;

      iTween.ScaleTo(background.gameObject, iTween.Hash(
        "scale", Vector3.one,
        "easetype", "EaseOutBack",
        "time", 0.5f
      ));
    }
  }

  private static void DoClose(GameObject obj) {
    var tween = obj.GetComponent<iTween>();

    if (tween)
      GameObject.Destroy(tween);

    obj.SetActive(false);
  }
}
