// Stand-in for the AdMob Unity plug-in, GoogleMobileAds.Api (not on these machines): the banner
// prints what it is told, and shows once loaded as AdMob's does.
using System;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition { Top }

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		string adUnitId;
		AdPosition position;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.adUnitId = adUnitId;
			this.position = position;
		}

		public void LoadAd(AdRequest request) { Console.WriteLine("Banner " + adUnitId + " loaded, shown at " + position); }
		public void Show() { Console.WriteLine("Banner shown"); }
		public void Hide() { Console.WriteLine("Banner hidden"); }
	}
}
