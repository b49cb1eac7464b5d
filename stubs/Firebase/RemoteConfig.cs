// Stand-in for Firebase Remote Config (Firebase.RemoteConfig.FirebaseRemoteConfig). There is no
// remote: the only fetched config is the empty one the stand-in holds from the start (no values
// come from anywhere). The first ActivateFetched activates it and answers true; later calls answer
// false, as nothing newly fetched is waiting. A new data folder (a test's fresh install) starts
// again with the fetched config not yet active.
namespace Firebase.RemoteConfig
{
	public static class FirebaseRemoteConfig
	{
		static readonly object s_Lock = new object();
		static string s_ActivatedIn;

		/// <summary>Makes the last fetched config the active one; true if there was one not yet active.</summary>
		public static bool ActivateFetched()
		{
			lock (s_Lock)
			{
				string folder = CloudFolder.Path;
				if (s_ActivatedIn == folder) return false;
				s_ActivatedIn = folder;
				return true;
			}
		}
	}
}
