// Stand-in for the Google Mobile Ads (AdMob) Unity plugin: the types the in-tree GoogleMobileAds
// files and MelletiaBanner.cs use but which are not in the tree (GoogleMobileAds.Api.BannerView,
// AdSize, AdRequest and its Builder, AdFailedToLoadEventArgs, CustomNativeEventArgs). No ad network
// is reached and nothing is drawn: a banner's LoadAd answers "no fill" through OnAdFailedToLoad
// at once (an ad that is not shown reports so), and Show/Hide keep a visible flag tests can read.
using System;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);

		internal readonly int Width, Height;
		AdSize(int width, int height) { Width = width; Height = height; }
	}

	public class AdRequest
	{
		AdRequest() { }

		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		/// <summary>Why no ad came.</summary>
		public string Message { get; internal set; }
	}

	public class CustomNativeEventArgs : EventArgs
	{
	}

	public class BannerView
	{
		bool m_Visible;

#pragma warning disable 67 // never raised: no ad ever loads here
		public event EventHandler<EventArgs> OnAdLoaded;
#pragma warning restore 67
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { TestLastCreated = this; }

		/// <summary>TEST ONLY: the banner made last (the game keeps its banner in a private field).</summary>
		public static BannerView TestLastCreated { get; private set; }

		/// <summary>Asks for an ad: there is no ad network here, so the answer is always no fill.
		/// (OnAdLoaded is never raised.)</summary>
		public void LoadAd(AdRequest request)
		{
			if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill: no ad network in the stand-in" });
		}

		public void Show() { m_Visible = true; }
		public void Hide() { m_Visible = false; }
		/// <summary>Releases the banner: it is no longer shown.</summary>
		public void Destroy() { m_Visible = false; }

		/// <summary>For tests: whether the banner is shown now (Show was called last). Nothing is drawn.</summary>
		public bool IsVisible { get { return m_Visible; } }
	}
}
