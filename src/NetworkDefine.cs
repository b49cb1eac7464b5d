//---------------------------------------------------
// WEB動作で使用する定数
// ※サーバ側にも存在する定数と一貫性を保つこと
//---------------------------------------------------
// データの増減があった場合はサーバ側を連絡すること

public class NetworkDefine {
	/// <summary>
	/// Zero marks no logged-in user; NetworkMgr returns it when no instance exists.
	/// </summary>
	public const int INVALID_USER_ID = 0;			//ユーザID
}
