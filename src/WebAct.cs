/*
 * Runs one HTTP form POST per object on a per-frame state machine. The caller makes it with
 * Create, sets the URL and fields, then calls StartAccess; the next Update in None sends the
 * request, Access polls for completion or timeout, and OnAccessEnd routes the result. Failures
 * either open a dialog and wait in WaitDialogClose until its callback retries or ends, or end at
 * once; End runs the caller's callback once, after which GetError and GetText give the outcome.
 * Awake registers with NetworkMgr and Dispose releases and destroys the object.
 */
using System;
using UnityEngine;
using LitJson;

[System.Serializable]
public class WebAct : MonoBehaviour
{

	private enum eMode
	{
		None = 0,
		Access,
		WaitDialogClose,
		End,
	}



	private eMode	 			m_Mode;
	private WWW		 			m_WWW;
	private WWWForm				m_WWWForm;

	private bool				m_StartReq;
	private Action				m_OnEnd;

	/// <summary>
	/// Holds the WWW error text from the last HTTP failure, empty otherwise; NortifyHTTP puts it
	/// into the retry message.
	/// </summary>
	private string 				m_ErrorStatusCode;
	private eNetworkError		m_ErrorGameCode;
	private string				m_URL;
	private float				m_WaitSec;
	private bool				m_AppendInfoFlag;
	private string				m_ResponseBodyText;

	private float				m_TimeOutSec;
	private int					m_ErrorMsgOffFlg;


	/// <summary>
	/// The object is parented under the NetworkMgr instance when one exists, and AddComponent runs
	/// Awake at once, so the returned object is already registered and has an empty form.
	/// </summary>
	public static WebAct Create()
	{
		GameObject		obj	= new GameObject();
		NetworkMgr		mng	= NetworkMgr.GetInstance();
		if(mng != null) {
			obj.transform.SetParent(mng.transform);
		}
		obj.name = "WabAct";
		return obj.AddComponent<WebAct>();
	}

	/// <summary>
	/// Clearing m_WWW before Destroy means OnDestroy finds no request and does not release the
	/// object a second time.
	/// </summary>
	public void Dispose()
	{
		m_WWW		= null;
		m_Mode		= eMode.End;
		
		NetworkMgr.ReleaseWebAct(this);

		UnityEngine.Object.Destroy(this.gameObject);
	}

	// アクセス中の判定
	public bool IsAccess()                                  { return m_Mode == eMode.Access; }
	public bool IsEnd() { return m_Mode == eMode.End; }

	// エラーの取得
	public bool IsError()                                   { return m_ErrorGameCode != eNetworkError.Success;}
	public eNetworkError GetError()          { return m_ErrorGameCode; }


	// レスポンス本文テキスト取得
	public string GetText()                                 { return m_ResponseBodyText; }	
	public string text { get { return GetText(); } }

	public void SetURL(string url_str)
	{
		m_URL = url_str;
	}

	// タイムアウト時間の設定(デフォルト：10秒)
	public void SetTimeOut(float timeoutsec)
	{
		m_TimeOutSec = timeoutsec;
	}

	// フィールドの追加
	public void AddField(string field_name, string value)
	{
		m_WWWForm.AddField(field_name, value);
	}

	public void AddField(string field_name, int value)
	{
		m_WWWForm.AddField(field_name, value);
	}

	// UserID, Nonceを勝手に入れるかどうかを設定
	public void SetAppendInfo( bool flg )
	{
		m_AppendInfoFlag = flg;
	}

	// アクセス開始
	public void StartAccess(Action end_action = null)
	{
		// A call during a request is ignored; a finished object returns to None for reuse, but its
		// form keeps earlier fields, and Access appends UserID, Nonce and Platform again on each
		// send.
		if( m_Mode == eMode.Access ) return;

		if( m_Mode == eMode.End )	m_Mode = eMode.None;

		m_ErrorMsgOffFlg = 0;

		m_StartReq		= true;
		m_OnEnd			= end_action;
	}
	public void StartAccessOffError(Action end_action = null)
	{
		if( m_Mode == eMode.Access ) return;

		if( m_Mode == eMode.End )	m_Mode = eMode.None;

		// Any non-zero value has the same effect, since OpenWarnDialog only tests against 0.
		m_ErrorMsgOffFlg = 65535;

		m_StartReq		= true;
		m_OnEnd			= end_action;
	}

	void Awake()
	{
		NetworkMgr.EntryWebAct(this);

		m_WWWForm		= new UnityEngine.WWWForm();
		m_Mode			= eMode.None;
		
		m_ErrorStatusCode	= string.Empty;
		m_ErrorGameCode		= eNetworkError.Success;
		
		m_WWW			= null;
		
		m_WaitSec		= 0.0f;
		m_TimeOutSec	= 10.0f;

		m_AppendInfoFlag	= true;

		m_ResponseBodyText = string.Empty;
	}

	private void Start()
	{
	}

	/// <summary>
	/// WebActオブジェクト破棄時の処理
	/// アクセス中にちゃんと抜けられてるかの確認
	/// </summary>
	private void OnDestroy()
	{
		if( m_WWW != null ){
			m_WWW = null;
			NetworkMgr.ReleaseWebAct(this);
		}
	}
	
	private void Update()
	{
		switch( m_Mode )
		{
		case eMode.None:
			if( m_StartReq ) {
				Access();
			}
			break;
		case eMode.Access:
			if( m_WWW.isDone == true ) {
				// WWW 終了
				if( string.IsNullOrEmpty(m_WWW.error) == false ) {
					// Error
					m_ErrorStatusCode = m_WWW.error;
					m_ErrorGameCode = eNetworkError.HTTP;
				}
				else {
					m_ErrorStatusCode	= string.Empty;

					m_ResponseBodyText	= m_WWW.text;
					Debug.Log(m_ResponseBodyText.Length);

					// A body starting with game_server_error is mapped by CheckServerError and
					// skips JSON parsing; any other body must parse as JSON.
					m_ErrorGameCode	= CheckServerError(m_ResponseBodyText);

					if (m_ErrorGameCode == eNetworkError.Success)
					{
						JsonData json = null;
						try
						{	// ※ キャッチ出来ない例外 : System.StackOverflowException　（全てのアプリケーションで利用される状態に影響がでるエラー）
							json = JsonWrapper.ToObject(m_WWW.text);
						}
						catch (Exception)
						{
						}

						// Unparseable JSON becomes Response; a top-level Error key replaces the
						// code with its integer value, so the server can report any code,
						// including Success.
						if (json == null) {
							m_ErrorGameCode = eNetworkError.Response;
						} else {
							if(json.Keys.Contains("Error")){
								m_ErrorGameCode	= (eNetworkError)(int)json["Error"];
							}
						}
					}
				}
				// The finished request is dropped before the result is handled; Retry builds a new
				// one from the same URL and form.
				m_WWW	= null;

				OnAccessEnd(m_ErrorGameCode, m_ResponseBodyText);
			}
			else {
				// The timer adds NetworkMgr.GetDeltaTime each frame, so with the 10-second default
				// and 0.5-second steps it times out on the 20th pending frame.
				m_WaitSec	+= NetworkMgr.GetDeltaTime();
				if( m_WaitSec >= m_TimeOutSec ) {
					m_ErrorStatusCode	= string.Empty;
					m_ErrorGameCode		= eNetworkError.Timeout;
					m_WWW				= null;

					OnAccessEnd(m_ErrorGameCode, string.Empty);
				}
			}
			break;
		
		case eMode.WaitDialogClose:
			break;
		
		case eMode.End:
			// The callback is cleared before it runs, so it fires once, and a new callback set by
			// StartAccess inside it is kept for the next request.
			if( m_OnEnd != null ) {
				Action act = m_OnEnd;
				m_OnEnd	= null;
				act();
			}

			break;
		}
	}

	/// <summary>
	/// UserID, Nonce and Platform go into the shared form at send time; Retry reuses the form as it
	/// is, so a retry adds nothing.
	/// </summary>
	private void Access()
	{
		if( m_AppendInfoFlag == true ) {
			AddField("UserID", NetworkMgr.GetUserID());
			AddField("Nonce", NetworkMgr.GetNonce());
			Debug.Log("WebACt " + m_AppendInfoFlag + " - "  + NetworkMgr.GetUserID());
		}
		AddField("Platform", "android");

		m_WWW = new WWW(NetworkMgr.ConvertFullURL(m_URL), m_WWWForm );
		m_WaitSec			= 0.0f;
		
		m_ErrorStatusCode	= string.Empty;
		m_ErrorGameCode		= eNetworkError.Success;
		
		m_Mode				= eMode.Access;
		
		m_StartReq			= false;
	}



	private void Retry()
	{
		// m_OnEnd is kept, so the caller is still called when this new attempt ends.
		m_WWW				= new WWW(NetworkMgr.ConvertFullURL(m_URL), m_WWWForm );
		m_WaitSec			= 0.0f;
		
		m_ErrorStatusCode	= string.Empty;
		m_ErrorGameCode		= eNetworkError.Success;
		
		m_Mode				= eMode.Access;
		
		m_StartReq			= false;
	}

	/// <summary>
	/// WaitDialogClose does nothing in Update, so the object stays in that state until a dialog
	/// callback moves it on: the retry dialogs send the request again.
	/// </summary>
	private void ConfirmRetry()
	{
		m_Mode			= eMode.WaitDialogClose;
			
		OpenWarnDialog( TextManager.GetText( TextTag.NetError_Retry ), TextManager.GetText(TextTag.NetError_RetryBtn), Retry );
	}

	private void ConfirmTimeout()
	{
		m_Mode			= eMode.WaitDialogClose;
			
		OpenWarnDialog( TextManager.GetText( TextTag.NetError_TimeOut ), TextManager.GetText(TextTag.NetError_RetryBtn), Retry );
	}


	private void NotifyNewApplication()
	{
		m_Mode			= eMode.WaitDialogClose;


	}
	
	private void NotifyNewData()
	{
		m_Mode			= eMode.WaitDialogClose;


	}

	private void NotifyMaintenance( string msg )
	{
		m_Mode			= eMode.WaitDialogClose;


	}
	
	private void NortifyHTTP()
	{
		m_Mode			= eMode.WaitDialogClose;
			
		string msg = string.Empty;
		if(string.IsNullOrEmpty(m_ErrorStatusCode)){
			msg = TextManager.GetText( TextTag.NetError_Retry );
		}else{
			// The retry text is used as a format string with the status text as its first
			// argument; the button text passed on is empty.
			msg = string.Format(TextManager.GetText(TextTag.NetError_Retry), m_ErrorStatusCode);
		}
		OpenWarnDialog( msg, string.Empty, Retry );
	}
	
	private void NotifyError()
	{
		m_Mode			= eMode.WaitDialogClose;

		// Packs two IDs as userID * 1000 + entryEventID, so user 12 and event 3 give 12003; two
		// event flags are appended as text.
		int userEventCode = RankingManager.userID * 1000 + RankingManager.entryEventID;
		string debugMsg = userEventCode.ToString() + RankingManager.isEventOpen + RankingManager.isEntryEventFinished;
	
		// Closing the error dialog ends the request with its error, so the caller's callback runs.
		OpenWarnDialog( string.Format(TextManager.GetText( TextTag.NetError_Default ), debugMsg), string.Empty, () => { m_Mode = eMode.End; } );
	}

	/// <summary>
	/// Any body not starting with game_server_error is Success here. Otherwise it is split on '^'
	/// and the second token picks the code: "game_server_error^maintenance^msg" gives Maintenance,
	/// while an unknown type or a body with no '^' gives VerUnknown.
	/// </summary>
	private eNetworkError CheckServerError( string response )
	{
		if (response.StartsWith("game_server_error") == false)
			return eNetworkError.Success;

		string[]	tokens = response.Split(new char[] { '^' });
		if (2 <= tokens.Length)
		{
			string type = tokens[1];

			// loginVerror: サーバーアプリケーションバージョンが違うのでアップデート
			if (type.Equals("server_ver"))
			{
				Debug.LogWarning("game server error : server version");
				return eNetworkError.VerServer;
			}
			// loginVerror: 本格的なメンテナンス（DBアクセスできない等、サーバーリソースが落ちている系
			else if (type.Equals("maintenance"))
			{
				Debug.LogWarning("game server error : maintenance");
				return eNetworkError.Maintenance;
			}
			// loginVerror: ファイルバージョンが違うので全体のダウンロード
			else if (type.Equals("file_ver"))
			{
				Debug.LogWarning("game server error : file ver version");
				return eNetworkError.VerFileVer;
			}
			// loginVerror: マスターバージョンが違うので差分ダウンロード
			else if (type.Equals("master_ver"))
			{
				Debug.LogWarning("game server error : master version");
				return eNetworkError.VerMaster;
			}
		}

		return eNetworkError.VerUnknown;
	}

	private void OnAccessEnd( eNetworkError errorCode, string response )
	{
		// Codes at or above ConcreteTop skip all handling and just end. Both callers pass
		// m_ErrorGameCode, so the switch on the field sees the same value.
		if ((int)errorCode < (int)eNetworkError.ConcreteTop)
		{
			Debug.Log("web act error : " + errorCode);

			switch (m_ErrorGameCode)
			{
			case eNetworkError.Success:
				m_Mode = eMode.End;
				break;

			case eNetworkError.Maintenance:
				{
					string msg = string.Empty;

					// メンテナンスメッセージの取得
					string[]	tokens = response.Split(new char[]{'^'});
					// For "game_server_error^maintenance^text" the third token is the message;
					// with fewer tokens it stays empty.
					if( 3 <= tokens.Length ) {
						msg = tokens[2];
					}
					NotifyMaintenance(msg);
				}
				break;
			
			case eNetworkError.Timeout:
				ConfirmTimeout();
				break;
		
			case eNetworkError.VerServer:
				NotifyNewApplication();
				break;
				
			case eNetworkError.VerFileVer:
			case eNetworkError.VerMaster:
				NotifyNewData();
				break;

			case eNetworkError.HTTP:
				NortifyHTTP();
				break;
		
			default:
				NotifyError();
				break;
			}
		}
		else
		{
			m_Mode = eMode.End;
		}
	}

	private void OpenWarnDialog( string text, string textBtn, Action closeFunc )
	{
		// StartAccessOffError sets a non-zero flag, which turns off every dialog; the request then
		// ends at once with its error.
		if( m_ErrorMsgOffFlg != 0 ) {
			m_Mode = eMode.End;
			return;
		}

		// Counts newline characters, so "a\nb\nc" gives 2; both branches open the same mini window
		// and differ only in their log text.
		int line = text.Length - text.Replace("\n", string.Empty).Length;

		if (line <= 4)
		{
			TouchManager.ChangeFocus(TouchManager.Focus.GAME);
			UIMessageWindow.OpneMiniOK(TextManager.GetText(TextTag.NetError_Title), text, () => {
				UIMessageWindow.Close();
				// closeFunc runs only after the player closes the box, so Retry or the switch to
				// End waits for that confirmation.
				if (closeFunc != null)
				{
					closeFunc();
					Debug.Log("WebACt OpenWarnDialog 1");
				}
			});
		}
		else
		{
			TouchManager.ChangeFocus(TouchManager.Focus.GAME);
			UIMessageWindow.OpneMiniOK(TextManager.GetText(TextTag.NetError_Title), text, () => {
				UIMessageWindow.Close();
				if (closeFunc != null)
				{
					closeFunc();
					Debug.Log("WebACt OpenWarnDialog 2");
				}
			});
		}
	}
}
