// Stand-in for the Admob ads plugin component (on the "GAds" prefab): each ad prints a line of what
// it shows; an interstitial counts as closed at once, so the close callback runs.
using UnityEngine;

public class Admob : MonoBehaviour
{
    System.Action _OnClose;

    public void Setup(System.Action on_close)
    {
        _OnClose = on_close;
    }

    public void DoShowBanerView()
    {
        print("Admob: banner shown");
    }

    public void DoShowInterstitial()
    {
        print("Admob: interstitial shown");
        if (_OnClose != null)
            _OnClose();
    }
}
