/*
 * Holds one load request, with its URL, type, version and WWW, moved through Init, Wait, Load and
 * End as FileLoadMgr calls Load and then Exec each frame. Load reads the file from the local cache
 * when a copy at the URL's version exists, or else from the URL itself. Exec checks the finished
 * result, saves fresh downloads to the cache and flags errors. A failure still ends in End with
 * m_isError set, so isLoaded and isError must be read together.
 */
using UnityEngine;

//-----------------------------------------
// WWW管理
//-----------------------------------------
public class FileLoadObj {
	enum eState {
		Init  = 0,	// 初期
		Wait  = 1,	// ロード待ち
		Load  = 2,	// ロード中
		End   = 3,	// ロード終了
	}

	WWW				m_Www		= null;
	string			m_Url		= null;
	FileLoadMgr.eType	m_Type		= FileLoadMgr.eType.None;

	Texture2D		m_Texture	= null;

	eState			m_State		= eState.Init;
	bool			m_isError	= false;
	bool			m_FromCache	= false;
	int				m_Ver		= 1;

	// アクセス関数
	public string URL {
		get{ return m_Url; }
		set {
			// The URL can be set only once, from Init; setting it also reads the version that
			// picks the cache file.
			if( m_State != eState.Init ) return ;
			m_Url = value;
			m_State = eState.Wait;
			m_Ver = FileVerMgr.GetVersionFromURL( m_Url );
		}
	}

	public FileLoadMgr.eType Type {
		get{ return m_Type; }
		set { m_Type = value; }
	}

	public Texture2D Texture {
		get{ return m_Texture; }
		set { m_Texture = value; }
	}

	public WWW WWW {
		get{ return m_Www; }
	}

	// ロード待ち確認
	public bool isWait()
	{
		return m_State == eState.Wait;
	}
	// ロード確認
	public bool isLoaded()
	{
		return m_State == eState.End;
	}

	// エラー確認
	public bool isError()
	{
		return m_isError;
	}


	// Load 処理
	public void Load()
	{
		if( m_State != eState.Wait ) return ;

		if( FileCacheMgr.isExist( m_Url, m_Ver ) ) {
			string url = "file://" + FileCacheMgr.GetPath( m_Url, m_Ver );
			m_Www = new WWW(url);
			m_FromCache = true;
		} else {
			string url = m_Url;
			Debug.Log("no cache : " + url);
			m_Www = new WWW(url);
			m_FromCache = false;
		}
		m_State = eState.Load;
	}

	// 終了処理
	public void Unload( bool unloadAllLoadedObjects )
	{
		if( m_Www == null ) return ;
		m_Url = string.Empty;
		// The bundle is unloaded only after a successful load; the state is left as it is.
		if( m_State == eState.End && string.IsNullOrEmpty(m_Www.error) && m_Www.assetBundle != null ) {
			m_Www.assetBundle.Unload(unloadAllLoadedObjects);
		}
		
		m_Www.Dispose();
		m_Www = null;
	}

	public Object GetAssetBundle( string assetName=null )
	{
		if( m_isError ) return null;
		if( m_Www == null ) return null;
		if( isLoaded() == false ) return null;

		if( string.IsNullOrEmpty(assetName) ) {
			// Without a name, the asset named like the bundle file is loaded: ".../dr_ad0007.asb"
			// gives "dr_ad0007".
			return m_Www.assetBundle.LoadAsset( System.IO.Path.GetFileNameWithoutExtension( m_Url ) );
		}

		return m_Www.assetBundle.LoadAsset( assetName );
	}

	public void Exec()
	{
		switch( m_State ) {
			case eState.Init:		// 初期
			{
			} break;

			case eState.Wait:		// ロードアウト
			{
			} break;

			case eState.Load:		// ロード中
			{
				// BGMはロードしたデータを使う
				if( m_Type == FileLoadMgr.eType.Bgm && m_FromCache == true ) {
					m_State = eState.End;
				} else {
					if( m_Www.isDone == false ) break ;

					if( string.IsNullOrEmpty( m_Www.error ) == false ) {
						Debug.LogWarning("download is error: " + m_Www.error + " url: " + m_Www.url);
						m_isError = true;
						m_State = eState.End;
					} else if( m_Www.bytes.Length <= 8 ) {
						// 無理やりでかくなってるのにおおくない大きさのデータは弾いて行こう
						Debug.LogWarning("download is error: byte lendth is invalid url: " + m_Www.url);
						m_isError = true;
						m_State = eState.End;
					} else {
						// キャッシュに登録
						if( m_FromCache == false ) {
							FileCacheMgr.Save( m_Url, m_Ver, m_Www.bytes );

							// Bgmはキャッシュに保存した後キャッシュからロードする
							if( m_Type == FileLoadMgr.eType.Bgm ) {
								string url = m_Url;
								// Unload clears m_Url, so it is kept first; the state must go back
								// to Init for the URL setter to accept it, and the new Load then
								// finds the cache copy just written.
								Unload(true);
								m_State = eState.Init;
								URL = url;
								Load();
								break;
							}
						}

						// アセットバンドル以外確認
						if( m_Type != FileLoadMgr.eType.Asb ) {
							// The supplied texture is filled once the download has finished.
							if( m_Type == FileLoadMgr.eType.Texture && m_Texture != null ) {
								m_Www.LoadImageIntoTexture(m_Texture);
							}
							m_State = eState.End;

						} else if( m_Www.assetBundle == null ) {
							Debug.LogWarning("download is error: asseBundle is null url: " + m_Www.url);
							m_isError = true;
							m_State = eState.End;
						} else {
							// ロードの成功
							m_State = eState.End;
						}
					}
				}
			} break;

			case eState.End:		// ロード終了
			{
			} break;
		}
	}



	string GetPlatformPath()//AssetBundleMgrと同じにする
	{
		// Returns the same folder name as AssetBundleMgr.GetPlatformDirName, without the trailing
		// slash.
		return "android";
	}
}
