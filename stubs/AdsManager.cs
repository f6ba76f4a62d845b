// Stands in for the ad service: it shows no ad, it only logs the ad it stands in for.
using UnityEngine;

public class AdsManager {
	public static AdsManager Instance = new AdsManager();
	bool bannerShown;

	public void ShowInterstitail() { Debug.Log("Ad: interstitial"); }

	public void showBanner() {
		if (!bannerShown) Debug.Log("Ad: banner");
		bannerShown = true;
	}

	public void showAds2() { Debug.Log("Ad: interstitial (showAds2)"); }
}
