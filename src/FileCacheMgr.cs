/*
 * Stores downloaded files under the app's temporary cache folder, one file per name and version,
 * and removes them by name or all at once. Both loaders check isExist before fetching and write
 * with Save, so a matching file name and version is all that links a URL to its cached copy.
 */
using UnityEngine;
using System;
using System.IO;

//-----------------------------------------
// キャッシュ管理
//-----------------------------------------
public class FileCacheMgr {
	public static string CachePath {
		get { return Application.temporaryCachePath + "/"; }
	}


	// 存在確認
	public static bool isExist( string url, int ver )
	{
		string path = GetPath( url, ver );

		return System.IO.File.Exists( path );
	}
	
	// ファイルパスの取得
	public static string GetPath(string url, int ver)
	{
		// Only the file name of the URL is used: ".../Monster/dr_ad0007.asb" at version 3 maps to
		// "<cache>/dr_ad0007_3.asb", so two URLs with the same file name share one entry.
		return CachePath + Path.GetFileNameWithoutExtension( url ) + "_" + ver.ToString() + Path.GetExtension( url );
	}

	// データの保存
	public static void Save( string url, int ver, byte[] bytes )
	{
		if( string.IsNullOrEmpty(CachePath) ) return ;

		try {
		string path = GetPath( url, ver );
		System.IO.File.WriteAllBytes( path, bytes );
		} catch ( System.Exception ) {
			// A failed write is only logged; the file is then missing, and the next load fetches
			// it again.
			Debug.Log( "SaveLocalCache Exception" );
		}
	}

	// 不要なデータの削除
	public static void Delete( string url, int leaveVer )
	{
		string filePath = CachePath;
		if( string.IsNullOrEmpty( filePath ) ) return ;

		// 指定されているバージョン以外を削除
		string filter = Path.GetFileNameWithoutExtension( url ) + "*";
		string leave = "_" + leaveVer.ToString() + Path.GetExtension( url );
		string[] files = Directory.GetFiles( filePath, filter );
		for( int i = 0; i < files.Length; ++i ) {
			// Only this asset's own "<name>_<ver>" files: another asset whose name starts with
			// this one is skipped.
			if( Path.GetFileNameWithoutExtension( files[i] ).LastIndexOf( '_' ) != Path.GetFileNameWithoutExtension( url ).Length ) continue ;
			// With leaveVer 3, "dr_ad0007_3.asb" is kept and "dr_ad0007_2.asb" is deleted.
			if( files[i].IndexOf( leave ) > 0 ) continue ;
			File.Delete( files[i] );
		}
	}

	// 指定アセットキャッシュ全削除
	public static void Delete( string url )
	{
		string filePath = CachePath;
		if( string.IsNullOrEmpty( filePath ) ) return ;

		// 全バージョンを削除
		string filter = Path.GetFileNameWithoutExtension( url ) + "*";
		string[] files = Directory.GetFiles( filePath, filter );
		for( int i = 0; i < files.Length; ++i ) {
			if( Path.GetFileNameWithoutExtension( files[i] ).LastIndexOf( '_' ) != Path.GetFileNameWithoutExtension( url ).Length ) continue ;
			File.Delete( files[i] );
		}
	}

	// キャッシュの全削除
	public static void DeleteAll()
	{
		string filePath = CachePath;
		if( string.IsNullOrEmpty( filePath ) ) return ;

		string[] files = Directory.GetFiles( filePath, "*" );
		foreach( string f in files ){
			File.Delete(f);
		}
		
	}

}
