// Stand-in for the AdMediator interstitial plugin: showing an interstitial closes it at once, and says so
// on the console.
public static class AdMediator
{
    public static void showInterstitial()
    {
        UnityEngine.Debug.Log("AdMediator interstitial shown and closed");
    }
}
