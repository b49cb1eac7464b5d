// Stand-in for Firebase Remote Config (Firebase.RemoteConfig.FirebaseRemoteConfig). There is no
// remote: a fetch completes at once with an empty config (no values come from anywhere), and no
// value is ever read, so the defaults are not kept. The first ActivateFetched after a fetch
// activates it and answers true; without a fetch, or once activated, it answers false, as nothing
// newly fetched is waiting. A new data folder (a test's fresh install) starts again with nothing
// fetched.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
	public static class FirebaseRemoteConfig
	{
		static readonly object s_Lock = new object();
		static string s_FetchedIn, s_ActivatedIn;

		public static void SetDefaults(IDictionary<string, object> defaults) { }

		/// <summary>Fetches the config: the empty one, done at once.</summary>
		public static Task FetchAsync()
		{
			lock (s_Lock) s_FetchedIn = CloudFolder.Path;
			return Task.CompletedTask;
		}

		/// <summary>Makes the last fetched config the active one; true if there was one not yet active.</summary>
		public static bool ActivateFetched()
		{
			lock (s_Lock)
			{
				string folder = CloudFolder.Path;
				if (s_FetchedIn != folder || s_ActivatedIn == folder) return false;
				s_ActivatedIn = folder;
				return true;
			}
		}
	}
}
