/// <summary>
/// Lazily builds one shared instance whose construction loads an array of dummy user info from
/// encrypted JSON; GetUserInfoTbl hands back that array.
/// </summary>
public class RankingDummyUser
{
	private static DummyUserInfo[] usertbl;

	private RankingDummyUser ()
	{
		loadData ();
	}

	public static RankingDummyUser Instance {
		get {
			if (instance == null) {
				instance = new RankingDummyUser ();
			}
			return instance;
		}
	}

	private static RankingDummyUser instance = null;

	void loadData ()
	{
		usertbl = Util.LoadFromEnctyptedJson<DummyUserInfo[]> ("Encrypted/DummyUser");
	}

	/// <summary>
	/// Callable only through Instance, so the table has already been loaded by then.
	/// </summary>
	public DummyUserInfo[] GetUserInfoTbl ()
	{
		return usertbl;
	}
}
