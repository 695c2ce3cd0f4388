// Stand-in for the Google Analytics v3 plugin component (on the "GAv3" prefab): each call prints
// one line.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void StartSession()
    {
        print("Analytics: session started");
    }

    public void LogScreen(string title)
    {
        print("Analytics: screen " + title);
    }

    public void LogEvent(string category, string action, string label, long value)
    {
        print("Analytics: event " + category + "/" + action + "/" + label + "/" + value);
    }
}
