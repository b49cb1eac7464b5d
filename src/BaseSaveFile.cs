/*
 * Saves and restores the player's login identity (user ID, provider, Firebase ID), profile name
 * and data-recovery flag in one encrypted file with a companion hash file. Write fills the crypt
 * file, makes its hash file, encrypts it and then copies it to the temporary backup; a failure at
 * the hash or encryption step stops the later steps. Read only confirms that ReadCryptFile
 * returned a non-empty stream. DataWrite then parses the base-class stCryptMemory, so userRead
 * must take fields in the same order and types that userWrite writes them.
 */
using System;
using System.IO;

// ベースセーブ
public class BaseSaveFile : LocalFileBase {
	public BaseSaveFile () {
		FileName = "b.dat";
		HashFileName = "b.hdat";
		CryptFileName = "cb.dat";
		HashCryptFileName = "cb.hdat";
		// 起動時に残っていたら削除
		int cnt = TmpFileCount();
		// Leftover temporary files are deleted only when fewer than FileNum of them are counted.
		if( cnt <= FileNum-1 ){
			TmpFileDelete();
		}
	}

	public override void Write(){
		// 複合化用に保存用のファイルを書き出し(途中で落ちてもいいようにここで処理を分ける)
		using( BinaryWriter st = stWrite = new BinaryWriter( MakeWriteCryptFileStream( CryptFileName ))){
			// バージョン情報
			st.Write( LocalFileMng.GetFileVersion() );
			// デバッグコード
			st.Write( LocalFileMng.GetFileDebugCode() );
			userWrite( st );
		};
		if( !MakeHashCryptFile( CryptFileName, HashCryptFileName )){
			return;
		}
		// 暗号化
		int val = 0;
		if( !FileEncrypt( CryptFileName, ref val )){		// 暗号化キー
			return;
		}
		TmpFileCopy();
	}

	public override bool Read(){
		bool ret = true;
		

		MemoryStream st = ReadCryptFile( CryptFileName, HashCryptFileName );
		if( st==null || st.Length <= 0 ){
			return( false );
		}
						
		return( ret );
	}

	// 書き込みをストアに移行
	public bool DataWrite(){
		bool ret = true;
		// Read分に再接続
		stCryptMemory.Position = 0;

		using( BinaryReader rt = new BinaryReader( stCryptMemory )){
			// メモテリーの書式を最初にチェック
			if( ReadFileHeader( rt ) == false ){
				return( false );
			}
			try{
				// If userRead throws, the result is false, but the fields assigned before the
				// throw keep their new values.
				userRead( rt );
			}catch( Exception e ){
				ret = false;
			};

			// メモリストリーム解放
			stCryptMemory.Dispose();
			stCryptMemory = null;
		};
		return( ret );
	}

	private void userWrite( System.IO.BinaryWriter st ){
		st.Write( ServiceMng.GetLoginClass().UserID );
		st.Write( ServiceMng.GetLoginClass().Provider );
		// Firebase
		st.Write( ServiceMng.GetLoginClass().FirebaseID );
		// 名前
		st.Write( BCProfile.Name );
		// データ復帰フラグ
		st.Write( BCProfile.CompletedDbRecover );
	}

	private void userRead( System.IO.BinaryReader st ){
		// ユーザーID
		ServiceMng.GetLoginClass().UserID = st.ReadInt32(); 
		// プロバイダ
		ServiceMng.GetLoginClass().Provider = st.ReadInt32(); 
		// Firebase
		ServiceMng.GetLoginClass().FirebaseID = st.ReadString(); 
		// 名前
		BCProfile.Name = st.ReadString();
		// データ復帰フラグ
		BCProfile.CompletedDbRecover = st.ReadBoolean();
	}
}
