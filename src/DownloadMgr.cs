/*
 * Pre-fetches a list of files into the local cache ahead of use. AddList and AddList_Asb record
 * each path once, skipping any already cached at its current version, and Update hands the paths
 * in order to four DownloadObj children, which fetch them and save them through FileCacheMgr. The
 * single instance is created on first use, and nothing starts until Start has built the children
 * and FileVerMgr reports ready. isEnd, GetProgress and the count methods read the same list index
 * and counters.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------------------
// ダウンロード＆キャッシュ保存処理管理管理
//-----------------------------------------
public class DownloadMgr : MonoBehaviour {
	private static DownloadMgr			s_Inst		= null;

	static DownloadMgr instance {
		get 
		{
			if( s_Inst != null ) {
				return s_Inst;
			}

			// 管理クラス作成
			GameObject obj = new GameObject();
			if( obj == null ) return null;
			obj.name = "DownloadMgr";
			s_Inst   = obj.AddComponent<DownloadMgr>();

			return s_Inst;
		}
	}

	// DLリストの登録
	public static void AddList( string[] urls ) {
		instance.AddLoadList(urls);
	}
	public static void AddList_Asb( string[] urls ) {
		instance.AddLoadList_Asb(urls);
	}
	
	// 全ダウンロード終了確認
	public static bool isEnd()
	{
		return instance.isEndAll();
	}

	// ロード完了数の取得
	public static int GetDoneNum()
	{
		return instance.GetDone();
	}
	// 全ロード数の取得
	public static int GetAllNum()
	{
		return instance.GetNum();
	}

	public static float GetProgress()
	{
		return instance.Progress();
	}

	// キャッシュ用オブジェクト
	private DownloadObj[]		m_ObjArray = null;
	private int[]				m_RetryCnt = null;

	// ロードフラグ般
	private int					m_DownloadNum = 4;

	private int					m_RetryNumMax = 5;

	// 外部可用URLリスト
	private List<string>		m_URLList = null;
	/// <summary>
	/// Index of the next URL to hand out, which is also the number handed out so far.
	/// </summary>
	private int					m_Idx = 0;
	/// <summary>
	/// Counts finished downloads whose slot has since been given another URL; slots still holding a
	/// result are counted by Progress instead.
	/// </summary>
	private int					m_LoadedNum = 0;


	//------------------- 一般処理 -------------------
	void Awake()
	{
		//初期化
		if( s_Inst != null ) {
			// Only a second live manager makes this one destroy itself; otherwise it takes over
			// s_Inst.
			DownloadMgr other = FindObjectOfType( (typeof( DownloadMgr ) )) as DownloadMgr;
			if( other != null ) {
				Destroy( this.gameObject );
				return;
			}
		}
		s_Inst = this;
	}

	//------------------ this関数 -------------------
	// Load Back関数
	void Start()
	{
		m_ObjArray = new DownloadObj[m_DownloadNum];
		m_RetryCnt = new int[m_DownloadNum];
		for( int i = 0; i < m_DownloadNum; ++i ) {
			string name = "DownloadObj_" + i.ToString();
			GameObject child = new GameObject(name);
			m_ObjArray[i] = child.AddComponent<DownloadObj>();
			child.transform.parent = this.transform;
			m_RetryCnt[i] = 0;
		}
		m_Idx = 0;
	}
	// 更新処理呼び出し
	void Update()
	{
		// Nothing runs until a list is added and FileVerMgr reports ready. Failed slots are retried
		// even after the last URL has been handed out.
		if( m_ObjArray == null || m_URLList == null ) return ;
		if( FileVerMgr.isReady() == false ) return ;

		for( int i = 0; i < m_ObjArray.Length; ++i ) {
			bool isFree = false;
			if( m_ObjArray[i].isError() ) {
				m_RetryCnt[i]++;
				// A slot over the retry limit is left failed; the slots after it go on.
				if( m_RetryCnt[i] > m_RetryNumMax ) {
					continue;
				}
				// Retry restarts the same URL; the count is reset only when a new URL is handed
				// out, so a slot stops after five retries, when its sixth error is seen.
				m_ObjArray[i].Retry();
			} else if( m_Idx >= m_URLList.Count ) {
				// Every URL is handed out: only failed slots still need this loop.
				continue;
			} else if( m_ObjArray[i].isLoaded() ) {
				isFree = true;
				m_LoadedNum++;
			} else if( m_ObjArray[i].isWait() ) {
				isFree = true;
			}

			if( isFree == false ) continue ;

			// Paths are stored relative, and the streaming-assets root is added only here.
			string url = CreateURL(m_URLList[m_Idx]);

			m_ObjArray[i].Load(url);
			m_RetryCnt[i] = 0;
			++m_Idx;
			if( m_Idx >= m_URLList.Count ) break ;
		}
	}

	// アンロード処理呼び出し
	void OnDestroy()
	{
		m_URLList = null;
	}


	void AddLoad(string url)
	{
		if( m_URLList == null ) {
			m_URLList = new List<string>();
		}

		// 登録済みの確認
		if( m_URLList.Exists( ( x )=>{ return x.CompareTo(url) == 0; } ) ) return ;

		// The cache is keyed by file name and version only, so the relative path checked here
		// matches the file a DownloadObj later saves under its full URL.
		int ver = FileVerMgr.GetVersionFromURL(url);
		if( FileCacheMgr.isExist(url, ver) ) return ;
		m_URLList.Add(url);
	}

	void AddLoadList(string[] urls)
	{
		for( int i = 0; i < urls.Length; i++ ) {
			AddLoad(urls[i]);
		}
	}

	void AddLoadList_Asb(string[] urls) {
		for (int i = 0; i < urls.Length; i++) {
			string url = AssetBundleMgr.GetPlatformDirName() + urls[i];
			AddLoad(url);
		}
	}

	// 全ダウンロード終了確認処理
	bool isEndAll()
	{
		if( m_URLList == null || m_URLList.Count == 0 ) return true;
		// Once every URL is handed out, the loop below decides: a slot in the Error state, even
		// one past the retry limit, keeps the result false.
		if( m_Idx < m_URLList.Count ) return false;

		// 現在処理中のダウンロードがあるか
		for( int i = 0; i < m_ObjArray.Length; ++i ) {
			// A slot that never got a URL stays waiting and counts as done.
			if( m_ObjArray[i].isLoaded() == false && m_ObjArray[i].isWait() == false ) return false;
		}

		return true;
	}

	float Progress()
	{
		if( m_URLList == null || m_URLList.Count == 0 ) return 1.0f;
		float livingNum = (float)m_URLList.Count;
		float doneNum = (float)m_LoadedNum;
		for( int i = 0; i < m_ObjArray.Length; i++ ) {
			doneNum += m_ObjArray[i].GetProgress();
		}

		// Example: 10 URLs, 3 reused slots counted in m_LoadedNum and the four slots at 1, 1, 0.5
		// and 0 give (3 + 2.5) / 10 = 0.55.
		return doneNum / livingNum;
	}

	int GetDone()
	{
		if( m_URLList == null ) return 0;
		// Counts URLs handed to a slot, not finished downloads.
		return m_Idx;
	}

	int GetNum()
	{
		if( m_URLList == null ) return 0;
		return m_URLList.Count;
	}

	public static string CreateURL(string path)
	{
		return Application.streamingAssetsPath + "/" + path;
	}

}
