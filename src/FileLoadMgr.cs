/*
 * Runs load requests for asset bundles, textures and BGM one at a time and hands out integer ids
 * for them. A request creates a FileLoadObj in the first free slot of m_LoadObj, or reuses the
 * slot already holding the same URL and raises its count in m_LoadCount. Once FileVerMgr is ready,
 * Update starts the first waiting object in each free lane of m_LoadIdx and steps it until it
 * ends. Unload lowers the count and, at the last release, nulls the slot rather than removing it,
 * so other ids keep their index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//-----------------------------------------
// WWW管理クラス
//-----------------------------------------
public class FileLoadMgr : MonoBehaviour {
	private static FileLoadMgr		s_Inst		= null;

	static FileLoadMgr instance {
		get 
		{
			if( s_Inst != null ) {
				return s_Inst;
			}

			// 管理クラス作成
			GameObject obj = new GameObject();
			if( obj == null ) return null;
			obj.name = "FileLoadMgr";
			s_Inst   = obj.AddComponent<FileLoadMgr>();

			return s_Inst;
		}
	}

	List<FileLoadObj>		m_LoadObj		= null;
	List<int>				m_LoadCount		= null;
	/// <summary>
	/// Each element is a lane holding the index of the object being loaded, or -1 when free; with
	/// one element, only one load runs at a time.
	/// </summary>
	int[]					m_LoadIdx 		= { -1 };
	/// <summary>
	/// Set by each new request and cleared once a frame finds no lane busy, so Update idles until
	/// the next request.
	/// </summary>
	bool					m_LoadCheck		= false;
	/// <summary>
	/// Mirrors m_LoadObj.Count and bounds the ids GetLoadObj accepts.
	/// </summary>
	int						m_LoadObjNum	= 0;


	public static int LoadReq( string url, eType type )
	{
		return instance.AddLoad( url, type );
	}

	public static int LoadReq_ImageIntoTexture( ref Texture2D tex, string url ){
		return instance.AddLoad_ImageIntoTexture( ref tex, url );
	}

	public static void Unload( int loadId, bool force )
	{
		if( s_Inst == null ) return ;
		s_Inst.UnloadCore( loadId, force );
	}

	public static void UnloadAll( bool unloadAllLoadedObjects )
	{
		if( s_Inst == null ) return ;
		s_Inst.DeleteAll( unloadAllLoadedObjects );
		Resources.UnloadUnusedAssets();
	}

	public static bool isLoaded( int loadId )
	{
		if( s_Inst == null ) return false;
		FileLoadObj loadObj = s_Inst.GetLoadObj( loadId );
		if( loadObj == null ) return false;

		return loadObj.isLoaded();
	}

	// 指定WWWのエラー確認処理
	public static bool isError( int loadId )
	{
		if( s_Inst == null ) return false;
		FileLoadObj loadObj = s_Inst.GetLoadObj( loadId );
		if( loadObj == null ) return false;
		return loadObj.isError();
	}
	
	// WWWの取得
	public static WWW GetWWW( int loadId )
	{
		if( s_Inst == null ) return null;
		FileLoadObj loadObj = s_Inst.GetLoadObj( loadId );
		if( loadObj == null ) return null;

		return loadObj.WWW;
	}

	// バンドルの AssetBundle の取得
	public static UnityEngine.Object GetAssetBundle( int loadId, string assetName = null )
	{
		if( s_Inst == null ) return null;
		FileLoadObj loadObj = s_Inst.GetLoadObj( loadId );
		if( loadObj == null ) return null;

		return loadObj.GetAssetBundle(assetName);
	}


	//------------------- 一般処理 -------------------
	void Awake()
	{
		//初期化
		if( s_Inst != null ) {
			FileLoadMgr other = FindObjectOfType( (typeof( FileLoadMgr ) )) as FileLoadMgr;
			if( other != null ) {
				GameObject.Destroy( this.gameObject );
				return;
			}
		}
		s_Inst = this;
	}

	//------------------ this関数 -------------------
	// 更新処理呼び出し
	void Update()
	{
		if( m_LoadObj == null ) return ;
		if( m_LoadCheck == false ) return ;
		if( FileVerMgr.isReady() == false ) return ;

		bool isLiving = false;
		for( int n=0; n<m_LoadIdx.Length; ++n ) {
			// ロードアウト確認
			if( m_LoadIdx[n] < 0 ) {
				for( int i=0; i<m_LoadObjNum; ++i ) {
					FileLoadObj loadObj = m_LoadObj[i];
					if( loadObj == null ) continue ;
					if( loadObj.isWait() ) {
						isLiving = true;
						m_LoadIdx[n] = i;
						// The object is only started here; its Exec runs from the next frame on.
						loadObj.Load();
						break;
					}
				}
			} else {
				isLiving = true;
				FileLoadObj loadObj = m_LoadObj[ m_LoadIdx[n] ];
				loadObj.Exec();
				// A failed load also reaches the loaded state, so the lane is freed on errors too.
				if( loadObj.isLoaded() ) {
					m_LoadIdx[n] = -1;
				}
			}
		}

		if( isLiving == false ) {
			m_LoadCheck = false;
		}
	}
	// アンロード処理呼び出し
	void OnDestroy()
	{
		// A duplicate destroyed in Awake leaves the live manager's data and reference alone.
		if( s_Inst != this ) return ;
		UnloadAll(true);
		s_Inst = null;
	}

	// 関数
	public enum eType
	{
		Asb = 0,
		Texture,
		Bgm,
		None,
	};

	int AddLoad( string url, eType type )
	{
		if( m_LoadObj == null ){
			m_LoadObj = new List<FileLoadObj>();
		}
		if( m_LoadCount == null ){
			m_LoadCount = new List<int>();
		}

		// 地はの中で空いている場所を確認しておく
		int id = -1;

		// 節約のため、登録済みならその番号を返しておく
		for( int i=0; i<m_LoadObj.Count; ++i ) {
			FileLoadObj loadObj = m_LoadObj[i];
			if( loadObj == null ) {
				if( id >= 0 ) continue ;
				id = i;
			} else if( url.Equals( loadObj.URL ) ) {
				// A repeat request for the same URL gets the existing id even if its type differs;
				// the type passed now is ignored.
				m_LoadCount[i] = m_LoadCount[i] + 1;
				return i;
			}
		}

		// 新規に登録
		FileLoadObj addObj = new FileLoadObj();
		addObj.URL = url;
		addObj.Type = type;

		// Example: with slots [A, null, B], a new URL C gets id 1; asking for A again returns 0
		// and sets its count to 2.
		if( id < 0 ) {
			id = m_LoadObj.Count;
			m_LoadObj.Add( addObj );
			m_LoadCount.Add( 1 );
		} else {
			m_LoadObj[id] = addObj;
			m_LoadCount[id] = 1;
		}
		m_LoadObjNum = m_LoadObj.Count;
		m_LoadCheck = true;

		return id;
	}

	int AddLoad_ImageIntoTexture( ref Texture2D tex, string url )
	{
		if( m_LoadObj == null ){
			m_LoadObj = new List<FileLoadObj>();
		}
		if( m_LoadCount == null ){
			m_LoadCount = new List<int>();
		}

		// 医療段の中で空いている場所を確認しておく
		int id = -1;

		// 節約のため、登録済みならその番号を抱いておく
		for( int i=0; i<m_LoadObj.Count; ++i ) {
			FileLoadObj loadObj = m_LoadObj[i];
			if( loadObj == null ) {
				if( id >= 0 ) continue ;
				id = i;
			} else if( url.Equals( loadObj.URL ) ) {
				m_LoadCount[i] = m_LoadCount[i] + 1;
				return i;
			}
		}

		// 新規に登録
		FileLoadObj addObj = new FileLoadObj();
		addObj.URL = url;
		addObj.Type = eType.Texture;
		addObj.Texture = tex;
		if( id < 0 ) {
			id = m_LoadObj.Count;
			m_LoadObj.Add( addObj );
			m_LoadCount.Add( 1 );
		} else {
			m_LoadObj[id] = addObj;
			m_LoadCount[id] = 1;
		}
		m_LoadObjNum = m_LoadObj.Count;
		m_LoadCheck = true;

		return id;
	}

	void UnloadCore( int loadId, bool force )
	{
		FileLoadObj loadObj = GetLoadObj( loadId );
		if( loadObj == null ) return ;

		// With force false, an id requested three times needs three Unload calls; force releases
		// it at once and is also passed on as unloadAllLoadedObjects.
		if( force == false && m_LoadCount[loadId] > 1 ) {
			m_LoadCount[loadId] = m_LoadCount[loadId] - 1;
			return ;
		}
		loadObj.Unload( force );
		m_LoadObj[loadId] = null;
		m_LoadCount[loadId] = 0;
		// Freeing the lane lets Update start the next waiting object instead of stepping a null
		// slot.
		for( int i=0; i<m_LoadIdx.Length; ++i ) {
			if( m_LoadIdx[i] == loadId ) {
				m_LoadIdx[i] = -1;
				break;
			}
		}
	}

	void DeleteAll( bool unloadAllLoadedObjects )
	{
		if( m_LoadObj == null ) return ;

		for( int i=0; i<m_LoadObj.Count; ++i ) {
			// Every slot is released whatever its request count; the flag only says whether the
			// bundle's loaded objects go too.
			m_LoadCount[i] = 1;
			Unload(i, unloadAllLoadedObjects);
		}
		m_LoadCount = null;
		m_LoadObjNum = 0;
		for( int i=0; i < m_LoadIdx.Length; ++i ) {
			m_LoadObj[i] = null;
			m_LoadIdx[i] = -1;
		}
		m_LoadObj = null;

		System.GC.Collect ();
	}


	FileLoadObj GetLoadObj( int loadId )
	{
		// Ids of freed slots are still in range, but their null entry makes the callers return
		// false or null.
		if( m_LoadObj == null || loadId >= m_LoadObjNum || loadId < 0 ) return null;

		return m_LoadObj[loadId];
	}

}
