/*
 * Keeps one shared top smart banner: the first show call creates and loads it, later calls only
 * reshow it, and hide acts only once it exists.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class Admob : MonoBehaviour {

	static BannerView bannerView;

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad (gameObject);
	}

	public static void show(){
		if (bannerView == null) {
			bannerView = new BannerView (
				"YOUR_ADMOB_BANNER_AD_UNIT_ID",
				AdSize.SmartBanner,
				AdPosition.Top);
			AdRequest request = new AdRequest.Builder ().Build ();
			bannerView.LoadAd (request);
		} else {
			bannerView.Show ();
		}
	}
	public static void hide(){
		if (bannerView != null) {
			bannerView.Hide ();
		}
	}
}
