/*
 * Keeps one persistent network manager and exposes its settings through static calls. Awake
 * registers the first instance and destroys later duplicates. Every static getter and setter works
 * on that instance; while none exists, getters fall back to Offline, the invalid user ID or nonce
 * 0, and setters do nothing. The selected eServerType indexes two parallel tables of URL roots,
 * one for API calls and one for downloads. Each frame Update folds the busy and error state of
 * every registered WebAct into two flags and drops the acts that have ended.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

//
// エンドポイント設定
// ※将来的にはバックエンドサーバごとに送信フォーマットの整理が必要
//

public class NetworkMgr : MonoBehaviour {
	//------------------------------------------------------------
	public enum eServerType {
		/// <summary>
		/// Enum values index s_serverInfoList and s_dlServerInfoList, so entries in those tables
		/// must stay in the same order as these members.
		/// </summary>
		Offline,			// オフライン設定（無効）
		Localhost,			// ローカルホスト（http://localhost）
		CalvoTix,			// 開発用サーバ　（http://xxx.xxx.xxx.xxx）
		ExDev,	    		// 検討用サーバ　（http://xxx.xxx.xxx.xxx）
	}
	
	public const float TIMEOUT_SEC = 10.0f;
	
	/// <summary>
	/// Instance-side shortcuts into the same tables the static GetServerInfo overloads use, keyed
	/// by this object's serverType.
	/// </summary>
	ServerInfo serverInfo { get { return s_serverInfoList[(int)serverType]; } }
	ServerInfo serverInfoDL { get { return s_dlServerInfoList[(int)serverType]; } }
	
	//------------------------------------------------------------
	static NetworkMgr s_pInst = null;		//インスタンス
	
	//アクセス先データベース切り替え用
	public eServerType serverType = eServerType.CalvoTix;			// 接続先サーバ
	
	bool m_IsAccess;			// ＷＥＢアクセス中	
	bool m_IsError;				// ＷＥＢアクセスエラー
	List<WebAct> m_WebActList;	// WEB
	


	int m_UserID;				// ユーザID
	int m_Nonce;				// 認証ＩＤ

	public class ServerInfo {
		public readonly string urlTop;

		public ServerInfo( string urlTop)
		{
			this.urlTop = urlTop;
		}
	}
	/// <summary>
	/// Offline maps to an empty root, so with no instance ConvertFullURL yields just a leading
	/// slash followed by the path.
	/// </summary>
	static ServerInfo[] s_serverInfoList = new ServerInfo[] {
		new ServerInfo( string.Empty),
		new ServerInfo( "http://localhost:81/appli/buddycoin"),
		new ServerInfo( "http://203.0.113.195/appli/buddycoin/v0"),
		new ServerInfo( "http://203.0.113.251/appli/buddycoin/v0"),	//エージェンシー専用
	};

	static ServerInfo[] s_dlServerInfoList = new ServerInfo[] {
		new ServerInfo( string.Empty),
		new ServerInfo( "http://localhost/appli/buddycoin"),
		new ServerInfo( "http://203.0.113.196/appli/buddycoin"),
		new ServerInfo( "http://203.0.113.196/appli/buddycoin"),
	
	};
	
	static ServerInfo GetServerInfo()
	{
		return GetServerInfo(GetServerType());
	}

	static ServerInfo GetServerInfo( eServerType serverType)
	{
		return s_serverInfoList[ (int)serverType];
	}
	
	static ServerInfo GetServerInfo_DL()
	{
		return GetServerInfo_DL(GetServerType());
	}
	static ServerInfo GetServerInfo_DL( eServerType serverType)
	{
		return s_dlServerInfoList[ (int)serverType];
	}

	//================================================================
	// 管理インスタンス 取得
	
	public static NetworkMgr GetInstance()
	{
		return s_pInst;
	}
	
	//================================================================
	// アクセス先 切り替え
	//   接続先サーバの切り替え（オフラインも可能）
	//   http://で始まる無いよう

	//URL取得
	public static string GetURLTop()
	{
		return GetServerInfo().urlTop;
	}

	public static string GetDLURLTop()
	{
		return GetServerInfo_DL().urlTop;
	}

	//================================================================
	// 
	
	public static string ConvertFullURL( string url_str)
	{
		// Joins root and path with one slash, so url_str should not start with one; e.g. Localhost
		// and "login" give the Localhost root followed by "/login".
		return GetURLTop() + "/" + url_str;
	}
	
	//フレーム前処理の経過時間
	public static float GetDeltaTime()
	{
		return TimeMng.DeltaTime(TimeMng.Type.NETWORK);
	}
	
	// ユーザID
	public static int GetUserID()
	{
		if( s_pInst!= null){
			return s_pInst.m_UserID;
		}
		return NetworkDefine.INVALID_USER_ID;
	}
	
	//ノンスキー
	public static int GetNonce()
	{
		if( s_pInst != null) {
			return s_pInst.m_Nonce;
		}
		return 0;
	}
	
	//ユーザIDを設定する
	public static void SetUserID( int user_id)
	{
		if( s_pInst != null) {
			s_pInst.m_UserID = user_id;
		}
	}

	//ノンスキーを設定する
	public static void SetNonce( int nonce)
	{
		if( s_pInst != null) {
			s_pInst.m_Nonce = nonce;
		}
	}
	public static void SetServerType( eServerType serverType)
	{
		if (s_pInst != null) {
			s_pInst.serverType = serverType;
		}

	}
	
	public static NetworkMgr.eServerType GetServerType()
	{
		if (s_pInst != null) {
			return s_pInst.serverType;
		}
		return NetworkMgr.eServerType.Offline;
	}
	
	//================================================================
	// WEB管理リスト
	public static void EntryWebAct( WebAct p_act)
	{
		if( s_pInst != null) {
			s_pInst.m_WebActList.Add( p_act);
		}
	}

	public static void ReleaseWebAct( WebAct p_act)
	{
		if( s_pInst != null) {
			s_pInst.m_WebActList.Remove( p_act);
		}
	}
	
	//================================================================
	// 初期化処理
	// メインシーンの呼出し後に有効
	
	void Awake() {
		// The first instance becomes the singleton and survives scene loads; any later copy
		// destroys its whole GameObject, not just this component, so nothing else should share
		// that object.
		if( s_pInst == null) {
			s_pInst = this;
			DontDestroyOnLoad( s_pInst);

			m_IsAccess = false;
			m_IsError  = false;
			m_WebActList = new List<WebAct>();


			m_UserID = NetworkDefine.INVALID_USER_ID;
			m_Nonce  = 0;
		} else {
			Destroy( base.gameObject);
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// 私が死ぬとき
	void OnDestroy()
	{
		// Only the registered instance clears the reference, so a destroyed duplicate leaves the
		// live manager in place.
		if( s_pInst == this) {
			s_pInst = null;
		}
	}
	
	// Update is called once per frame
	void Update() {
		// Flags are rebuilt from scratch each frame as an OR over all acts, e.g. one busy act
		// among three makes m_IsAccess true.
		m_IsAccess = false;
		m_IsError = false;
		foreach( WebAct one in m_WebActList) {
			m_IsAccess |= one.IsAccess();
			m_IsError |= one.IsError();
		}
		// Ended acts are pruned after the loop because removing from the list inside foreach would
		// throw.
		m_WebActList.RemoveAll( pp => pp.IsEnd());
	}
	
}
