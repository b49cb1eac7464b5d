/*
 * Keeps a table of asset bundle versions, keyed by file name, that is downloaded once per data
 * source and cached on disk. Initialize creates the singleton on first use and picks the path: an
 * existing cache file goes straight to Load. Otherwise Update sends the request and waits in
 * GetAsbVer, and EndWwwAccess writes the reply to the cache and switches to Load. Load parses the
 * JSON into m_Info and sets m_Init, after which GetVersion answers; before that, or after the
 * object is destroyed, it returns -1.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using LitJson;	// Plugins以下のjsonデータ

// アセットバンドル用バージョンデータの管理
public class FileVerMgr : MonoBehaviour {
	// 破棄されたかどうか
	static private bool s_Destroied = false;

	enum eState {
		Init,			// 初期化
		GetAsbVer,		// バージョンファイルのダウンロード待ち
		Load,			// バージョンファイルのロード
		End,			// 完了
		None = -1,		// 未初期化
	}
	private const string FILE_NAME = "AsbVer";

	// バージョンデータ
	private Hashtable m_Info;
	// 初期化完了
	private bool m_Init;
	// バージョンデータの取得先
	private int m_Ver = -1;
	// 状態
	private eState m_State = eState.None;

	// シングルトン
	static private FileVerMgr s_Inst = null;

	/// <summary>
	/// Lazily creates a GameObject carrying this component the first time any static entry point
	/// needs the singleton.
	/// </summary>
	static private FileVerMgr instance {
		get{ 
			if( s_Inst != null ) return( s_Inst );
			// shareインスタンスがいなければ生成
			GameObject go = new GameObject();
			if( go == null ) return( null );
			// 任意の名前になるように変更
			go.name = "FileVerMgr";
			s_Inst = go.AddComponent<FileVerMgr>();
			return( s_Inst );
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="ver">バージョンデータの取得先</param> 
	static public void Initialize( int ver ){ 
		// Only a warning: the instance getter then creates a fresh object, so initialization still
		// goes ahead.
		if( s_Destroied == true && s_Inst == null ){
			Debug.LogWarning( "FileVerMgr is already Destroied." );
		}
		instance.Init( ver );
	}

	/// <summary>
	/// 未初期化チェック
	/// </summary>
	/// <returns>false 未初期化</returns>
	public static bool isReady(){
		// Reports false only after the object was destroyed with no replacement; it does not mean
		// the version table has finished loading.
		if( s_Destroied == true && s_Inst == null ){
			Debug.LogWarning( "FileVerMgr is already Destroied." );
			return( false );
		}
		return( true );
	}

	// バージョンの取得
	static public int	GetVersion( string fileName ){
		if( s_Destroied == true && s_Inst == null ){
			Debug.LogWarning( "FileVerMgr is already Destroied." );
			return( -1 );
		}
		return( instance.GetVersionCore( fileName ));
	}

	/// <summary>
	/// URLよりバージョンを取得
	/// </summary>
	/// <returns>The version from URL.</returns>
	/// <param name="url">URL.</param>
	static public int GetVersionFromURL( string url ){
		if( s_Destroied == true && s_Inst == null ){
			Debug.LogWarning( "FileVerMgr is already Destroied." );
			return( -1 );
		}
		// Strips folder and extension, so "bundles/chara01.unity3d" looks up "chara01".
		string fileName = Path.GetFileNameWithoutExtension( url );
		return( GetVersion( fileName ));
	}

	private void Awake(){
		DontDestroyOnLoad( this );
		// Cleared here so that a new instance created after a destroyed one is usable again.
		s_Destroied = false;
		// 初期化
		m_Info = null;
	}

	private void OnDestroy(){
		s_Destroied = true;
	}

	void Update () {
		switch( m_State ){
		// 初期化
		case eState.Init:
			{
				string url = "Game/Version/GetAsbVer.php";
				WebAct web = WebAct.Create();
				web.SetURL( url );
				// DBのインデックス
				web.AddField( "pid", 2 );
				// 通信内容がチェックによるハッシュで圧縮されると、通信が成功しているというWebAct判定条件が変わるので通信のハッシュを毎回かえれば解決
				// ランダム値にラベルを付けて一緒に送る、クライアントサイドでも値が違っていればハッシュされた結果も違うものになる
				web.AddField("Request", UnityEngine.Random.value.ToString());
				// 通信スタート
				web.StartAccess( ()=>{ EndWwwAccess( web ); } );
				// ステータスを進める
				m_State = eState.GetAsbVer;
			}
			break;

		// バージョンファイルのダウンロード待ち
		case eState.GetAsbVer:
			// Idle until EndWwwAccess moves the state on; after a failed request the state stays
			// here.
			break;
		
		// バージョンファイルのロード
		case eState.Load:
			{
				// 読み込み
				string json = File.ReadAllText( GetLocalPath( m_Ver ));
				// jsonをハッシュテーブルに変換
				m_Info = JsonToHash( json );
				m_State = eState.End;
				// 初期化完了
				m_Init = true;
			}
			break;
		}
	}

	// バージョンファイルの取得完了
	private void EndWwwAccess( WebAct web ){
		if( web.IsError()){
			Debug.Log( "Get AsbVer :Error" );
		}else{
			// 保存
			try{
				File.WriteAllBytes( GetLocalPath( m_Ver ), Encoding.ASCII.GetBytes( web.text ));
				// ステータス変更(ロード): only a written file is loaded; a failed write stays here
				// as a failed request does.
				m_State = eState.Load;
			}catch( Exception ){
				Debug.Log( "SaveAsbVer Exception" );
			}
		}
		web.Dispose();
	}

	// 初期化
	private void Init( int ver ){ 
		m_Ver = ver;
		// すでにダウンロード済みのファイルがあるか
		if( File.Exists( GetLocalPath( m_Ver )) == false ){
			// なければバージョンファイルを取得
			m_State = eState.Init;
			return;
		}
		// ステータス変更(ロード)
		m_State = eState.Load;
	}

	// バージョンの取得
	private int GetVersionCore( string fileName ){
		// Returns -1 while nothing is loaded or the name is absent; otherwise the boxed JSON value
		// is unboxed as an int.
		if( m_Info == null ) return( -1 );
		// 初期化が終わっていなければ-1
		if( m_Init == false || m_Info.ContainsKey( fileName ) == false )return( -1 );
		return( (int)m_Info[fileName] );
	}

	private string	GetLocalPath( int ver ){
		string path = Application.temporaryCachePath + "/" + FILE_NAME;
		// ファイル名に一意になるパスを付け加える
		path = path + "_" + ver;
		return( path );
	}

	// jsonをハッシュテーブルに変換
	public static Hashtable JsonToHash( string json ){
		JsonReader reader = new JsonReader( json );
		return( JsonToHashCore( reader, true ));
	}

	// jsonをハッシュテーブルに変換(階層ごと)
	public static Hashtable JsonToHashCore( JsonReader reader, bool top ){
		Hashtable hash = new Hashtable();
		string key = string.Empty;
		bool inArray = false;
		while( reader.Read()){
			switch( reader.Token ){
			// オブジェクト開始
			case JsonToken.ObjectStart:
				if( top == false ){
					hash[key] = JsonToHashCore( reader, top );
				}
				top = false;
				break;
			// オブジェクト終了
			case JsonToken.ObjectEnd:
				return( hash );
			// キー
			case JsonToken.PropertyName:
				// Inside an array the key is kept, so values keep going to the array's list.
				if( inArray == false ){
					key = (string)reader.Value;
				}
				break;
			// 値
			case JsonToken.Int:
			case JsonToken.Long:
			case JsonToken.Double:
			case JsonToken.String:
			case JsonToken.Boolean:
				if( inArray == true ){
					ArrayList list = (ArrayList)hash[key];
					list.Add( reader.Value );
				}else{
					hash[key] = reader.Value;
				}
				break;
			// 配列開始
			case JsonToken.ArrayStart:
				hash[key] = new ArrayList();
				inArray = true;
				break;
			// 配列終了
			case JsonToken.ArrayEnd:
				inArray = false;
				break;
			}
		}
		return( hash );
	}
}
