// Stand-in for the AdMediator interstitial plugin: showing an interstitial closes it at once.
public static class AdMediator
{
    public static void showInterstitial()
    {
    }
}
