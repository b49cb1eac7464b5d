/// <summary>
/// Holds a serializable path and value string pair, plus the codes for reward kinds, network
/// results and shop item types. The network codes are sparse, not contiguous.
/// </summary>
[System.Serializable]
public struct PairString
{
	public string path;
	public string value;
}

public enum RewardItemType
{
	Coin = 0,
	Monster = 1,
	Max = 2,
}

public enum eNetworkError
{
	Success = 0,
	Reward = 3,
	Timeout = 90,
	HTTP = 91,
	Response = 92,
	DB = 100,
	UUID = 101,
	Signature = 102,
	Request = 103,
	VerUnknown = 200,
	VerServer = 201,
	VerFileVer = 202,
	VerMaster = 203,
	Maintenance = 300,
	ConcreteTop = 10000,
}

public enum eShopItemType
{
	Monster = 0,
	Twice = 1,
	Maelstrom = 2,
	Coin = 3,
}
