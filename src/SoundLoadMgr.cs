/*
 * Wraps FileLoadMgr for sound files. Every name is prefixed with "Sound/" and turned into a URL by
 * AssetBundleMgr, then loaded as an asset bundle (LoadReq) or as streamed BGM (LoadReqStream). The
 * returned load ID is the handle for the clip getters, the status checks and Unload.
 */
using LitJson;	// Plugins以下のjsonデータ
using UnityEngine;


// サウンドの管理 Assets/Resources/Sound
public class SoundLoadMgr {

	// サウンドの読み込み(リクエスト)
	static public int LoadReq( string fileName ){
		return FileLoadMgr.LoadReq( CreateURL( fileName ), FileLoadMgr.eType.Asb );
	}

	// サウンドの取得
	static public AudioClip		GetAudioClip( int loadId, string clipName ){
		return( (AudioClip)FileLoadMgr.GetAssetBundle( loadId, clipName ));
	}
	// サウンドの取得
	static public AudioClip		GetAudioClip( int loadId ){
		return( (AudioClip)FileLoadMgr.GetAssetBundle( loadId, null ));
	}

	// サウンドの読み込み(ストリーム)
	static public int LoadReqStream( string fileName ){
		return FileLoadMgr.LoadReq( CreateURL( fileName ), FileLoadMgr.eType.Bgm );
	}

	// 取得
	public static AudioClip GetStreamClip( int loadId ){
		// Streamed clips come from the WWW object, not the bundle: non-3D, streaming, MPEG; the
		// result is null while no WWW exists for the ID.
		WWW www = FileLoadMgr.GetWWW( loadId );
		// 取得できない
		if( www == null ) return( null );
		// streem取得
		return( www.GetAudioClip( false, true, AudioType.MPEG ));
	}


	// 廃棄
	static public void Unload( int loadId, bool force = false ){
		FileLoadMgr.Unload( loadId, force );
	}

	// ロード完了
	static public bool isLoaded( int loadId ){
		return( FileLoadMgr.isLoaded( loadId ));
	}
	// エラー
	static public bool isError( int loadId ){
		return( FileLoadMgr.isError( loadId ));
	}

	// URL生成
	private static string CreateURL( string fileName ){
		return( AssetBundleMgr.CreateURL( "Sound/"+fileName ));
	}
}
