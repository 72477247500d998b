// Stand-in for the AdMob Android plugin: an ad service that shows no ads. It keeps the banner's
// size, place and shown state and writes each change out.
using UnityEngine;

public enum AdMobAdPlacement
{
	TopCenter,
	Centered,
	BottomCenter
}

public enum AdMobAndroidAd
{
	phone_320x50,
	tablet_468x60,
	tablet_728x90
}

public static class AdMobAndroid
{
	public static bool hasBanner;
	public static AdMobAndroidAd bannerType;
	public static AdMobAdPlacement placement;
	public static bool shown;

	public static void init(string publisherId)
	{
		Debug.Log("[AdMob] init " + publisherId);
	}

	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		if (hasBanner && bannerType == type && AdMobAndroid.placement == placement)
			return;
		hasBanner = true;
		bannerType = type;
		AdMobAndroid.placement = placement;
		shown = true;
		Debug.Log("[AdMob] banner " + type + " at " + placement);
	}

	public static void hideBanner(bool shouldHide)
	{
		if (!hasBanner || shown == !shouldHide)
			return;
		shown = !shouldHide;
		Debug.Log("[AdMob] banner " + (shown ? "shown" : "hidden"));
	}
}
