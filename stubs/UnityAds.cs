// Stand-in for Unity Ads, the ad service: shows no ad and logs that one was asked for.
namespace UnityEngine.Advertisements
{
    public static class UnityAds
    {
        public static void ShowDefaultAd() => Debug.Log("Ad asked for: the default ad");
    }
}
