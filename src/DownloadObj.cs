/*
 * Downloads one URL into the local cache and reports its state to DownloadMgr, which polls it each
 * frame. Load and Retry dispose any earlier request and start a new one, or finish at once when
 * the file is already cached at its version. Update then waits for the request and either saves
 * the bytes and ends, or moves to the Error state.
 */
using UnityEngine;

//-----------------------------------------
// www管理
//-----------------------------------------
public class DownloadObj : MonoBehaviour {
	private WWW			m_Www = null;
	private string		m_Url = null;
	private int			m_Ver = -1;

	// ステータスデータ
	private enum eState {
		Init = 0,
		Load,
		End,
		Error,
	}
	private eState		m_State		= eState.Init;
	private bool		m_isError	= false;

	// ロード待ち確認
	public bool isWait()
	{
		return m_State == eState.Init;
	}

	// ロード確認処理
	public bool isLoaded()
	{
		return m_State == eState.End;
	}

	public bool isError()
	{
		return m_State == eState.Error;
	}

	// 進捗の取得
	public float GetProgress()
	{
		if( m_State == eState.Init ) return 0.0f;
		if( m_State == eState.Error ) return 0.0f;
		if( m_State == eState.End ) return 1.0f;
		if( m_Www == null ) return 0.0f;

		return m_Www.progress;
	}

	// WWW処理
	public void Load( string url )
	{
		// Load is ignored while a request is running or has failed; a failed slot goes through
		// Retry instead, which keeps the stored URL.
		if( m_State != eState.Init && m_State != eState.End ) return ;
		if( string.IsNullOrEmpty( url ) ) return ;

		m_Url = url;
		m_Ver = FileVerMgr.GetVersionFromURL( m_Url );

		// 一旦初期化
		Dispose();

		// 読み込み開始
		Init();
	}

	// データの再トライ
	public void Retry()
	{
		// 一旦初期化
		Dispose();

		// 読み込み開始
		Init();
	}

	//------------------- 一般処理  -------------------
	// 更新処理
	void Update()
	{
		switch( m_State ) {
			case eState.Init:		// 初期
			{
			} break;
			case eState.Load:		// ロード
			{
				if( m_Www.isDone == false ) break ;
				if( string.IsNullOrEmpty(m_Www.error ) == false ) {
					Debug.LogWarning("download is error: " + m_Www.error + "www url: " + m_Www.url + " obj url: " + m_Url);
					Debug.LogWarning(m_Url);
					m_State = eState.Error;
				} else {
					FileCacheMgr.Save(m_Url, m_Ver, m_Www.bytes);
					Dispose();
					// The URL is cleared only on success, so Retry after an error still has it.
					m_Url = string.Empty;
					m_State = eState.End;
				}
			} break;
			case eState.End:		// 終了
			{
			} break;
			case eState.Error:		// エラー
			{
			} break;
		}
	}

	//------------------- this関数 -------------------
	// 初期化処理
	void Init()
	{
		if( FileCacheMgr.isExist( m_Url, m_Ver ) ) {
			m_State = eState.End;
			return ;
		}

		WWWForm form = new WWWForm();
		form.AddField("abc", "def");
		m_Www = new WWW(m_Url, form);
		m_State = eState.Load;
	}

	void Dispose()
	{
		if( m_Www == null ) return ;
		m_Www.Dispose();
		m_Www = null;
	}

}
