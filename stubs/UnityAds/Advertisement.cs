// Stand-in for Unity Ads (namespace UnityEngine.Advertisements: Advertisement, ShowOptions,
// ShowResult). No ad network is reached and no video is shown. Initialize records the game id; an
// ad is ready only if a test said how a shown ad would end (Advertisement.TestShowResult set to
// Finished or Skipped); Show calls the resultCallback at once with that result, or with Failed when
// nothing could be shown (the default: not initialized or no ad ready).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static string s_GameId;

		/// <summary>TEST ONLY: how a shown ad ends. Failed (the default) means no ad is ever ready,
		/// so Show reports Failed; Finished or Skipped make an ad ready after Initialize and Show
		/// reports that result.</summary>
		public static ShowResult TestShowResult = ShowResult.Failed;

		/// <summary>The platform supports the API (the calls work; they show nothing).</summary>
		public static bool isSupported { get { return true; } }

		public static void Initialize(string gameId, bool testMode)
		{
			s_GameId = gameId;
			Debug.Log("UnityAds: initialized for game " + gameId + (testMode ? " (test mode)" : ""));
		}

		public static bool IsReady() { return s_GameId != null && TestShowResult != ShowResult.Failed; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = IsReady() ? TestShowResult : ShowResult.Failed;
			Debug.Log("UnityAds: " + (result == ShowResult.Failed ? "no ad shown" : "ad ended: " + result) + (placementId == null ? "" : " (" + placementId + ")"));
			if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
		}
	}
}
