// Plain stand-in for the YManager service (ads, exit, site and rating links), which can't be
// reached here: no ad network, no browser, no store page.
using UnityEngine;

public class YManager : MonoBehaviour
{
    private static YManager _instance;

    /// <summary>
    /// Returns false when the service object already exists; a destroyed one is made again.
    /// </summary>
    public static bool Create()
    {
        if (_instance != null)
            return false;

        _instance = new GameObject("YManager").AddComponent<YManager>();
        return true;
    }

    public static void InterstitialShow()
    {
        Debug.Log("YManager: no ad network, no interstitial to show");
    }

    public static void AppTryExit()
    {
        Application.Quit();
    }

    public static void OpenSite()
    {
        Debug.Log("YManager: asked to open the site; nothing to open here");
    }

    public static void RateApp()
    {
        Debug.Log("YManager: asked to rate the app; nothing to open here");
    }

    /// <summary>
    /// With no ad network the ad counts as watched: the target gets { true, id, cost }.
    /// </summary>
    public static void RewardShow(GameObject target, string method, string id, string cost)
    {
        Debug.Log(string.Format("YManager: no ad network, reward {0} ({1} coins) counts as watched", id, cost));
        target.SendMessage(method, new object[] { true, id, cost });
    }
}
