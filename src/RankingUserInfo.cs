using UnityEngine;


/// <summary>
/// ランキング情報（ユーザー情報のみ）
/// </summary>
public class RankingUserInfo {
	/// <summary> ユーザーID </summary>
	public int userID = -1;

	/// <summary> ユーザー名 </summary>
	public string userName = string.Empty;

	/// <summary> エントリーしたイベントのID </summary>
	public int entryEventID = -1;

	/// <summary> グループID </summary>
	public int groupID = -1;

}
