/*
 * Saves and restores the running game in two files. Plain medal placement data goes to one
 * hash-checked file. Status, request pools, stage and shower progress, shop timers, gimmicks and
 * ranking go to a second file that is hashed and then encrypted. Write performs the save one step
 * per call while a save request is pending, spreading it over several calls, and BatWrite runs all
 * steps at once. Read only checks that both files yield non-empty streams; DataWrite then parses
 * the two base-class memory streams into the game's managers, so each *Read method must consume
 * exactly what its *Write partner produced, in the same order and types.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;

// ゲームセーブ
public class GameSaveFile : LocalFileBase {
	#region コンストラクタ/デストラクタ
	public GameSaveFile () {
		FileName = "tds.dat";
		HashFileName = "tds.hdat";
		CryptFileName = "ctds.dat";
		HashCryptFileName = "ctds.hdat";
		// Step order is normal file, encrypted file, then the temporary backup copy, so the backup
		// is taken after both files are written.
		bunsanIndex = 0;
		// セーブ順番変数定義
		bunsanWrite = new System.Action[]{ 
			(()=>{ normalWrite();}),
			(()=>{ cryptWrite();}),
			(()=>{ tmpCopy();}),
		};
		// 起動時に残っていたら削除
		int cnt = TmpFileCount();
		// Leftover temporary files are deleted only when fewer than FileNum of them are counted.
		if( cnt <= FileNum-1 ){
			TmpFileDelete();
		}
	}
	#endregion
    /// <summary>
    /// 進行状況一進める
    /// bunsanWriteにそった処理を実行し
    /// インデックスを一つ進める
    /// 一周したら終了とする
    /// </summary>
	public override void Write(){
        // 書き込みリクエストあり
        if ( bunsanWriteReq == true ){
            // 指定処理を実行
			bunsanWrite[bunsanIndex]();
            // インデックスを一つ進める
			bunsanIndex++;
            // 一周したら書き込みを終了
			if( bunsanIndex >= bunsanWrite.Length ){
                // 初期化
				bunsanWriteReq = false;
				// Example: with the request set, three calls run normalWrite (index becomes 1),
				// cryptWrite (2) and tmpCopy (3). At 3 the index returns to 0 and the request is
				// cleared, so further calls do nothing until it is set again.
				bunsanIndex = 0;
			}
		}
	}

	// 一括書き込み
	public override void BatWrite(){
		// Runs every step in order without checking or changing the request flag or bunsanIndex,
		// so a staged save in progress later continues from its own index.
		for( int i=0 ; i<bunsanWrite.Length; ++i ){
			bunsanWrite[i]();
		}
	}

	// 通常データ書き込み
	private void normalWrite(){
		// 非暗号化
		using( FileStream fs = MakeWriteFileStream( FileName )){
			// 通常暗号化書き込み
			using( BinaryWriter st = stWrite = new BinaryWriter( fs )) {
				// バージョン情報
				st.Write( LocalFileMng.GetFileVersion() );
				// デバッグコード
				st.Write( LocalFileMng.GetFileDebugCode() );
				// 暗号化のタイプ
				st.Write( -10 );

				// メダルの数バックアップ
				medalWrite( st );
			}
		}
		// The hash file is made after both using blocks have closed, so it covers the fully
		// flushed data file.
		if( !MakeHashFile( FileName, HashFileName )){
			return;
		}
	}
	// 数値暗号化データ書き込み
	private void cryptWrite(){
		// 暗号化
		using( BinaryWriter st = stWrite = new BinaryWriter( MakeWriteCryptFileStream( CryptFileName ))) {
			// バージョン情報
			st.Write( LocalFileMng.GetFileVersion() );
			// デバッグコード
			st.Write( LocalFileMng.GetFileDebugCode() );
			// ステータス
			statusWrite( st );
			// リクエストプール
			reqpoolWrite( st );
			// 進行状態
			sequenceWrite( st );
			// ショップ更新
			ShopWrite( st );
			// ギミック
			gimmickWrite( st );
            // ランキング情報
			rankingWrite( st );
		};
		// Hash first, then encrypt; if hashing fails, FileEncrypt is not called.
		if( !MakeHashCryptFile( CryptFileName, HashCryptFileName )){
			return;
		}
		// 暗号化
		int val = 0;
		if( !FileEncrypt( CryptFileName, ref val )){		// 暗号化キー
			return;
		}
	}


	// 仮置きファイルへのバックアップ
	private void tmpCopy(){
		TmpFileCopy();
	}

	public override bool Read(){
		bool ret = true;
		MemoryStream st;

		// Both files must yield non-empty streams; the returned streams are only checked here, and
		// DataWrite reads from stMemory and stCryptMemory.
		st = ReadNormalFile( FileName, HashFileName );
		if( st==null || st.Length <= 0 ){
			return( false );
		}

		st = ReadCryptFile( CryptFileName, HashCryptFileName );
		if( st==null || st.Length <= 0 ){
			return( false );
		}

		return( ret );
	}

	// 書き込みをストアに移行
	public bool DataWrite(){
		// Parses the encrypted data first, then the plain medal data. A failed header check
		// returns false at once and skips everything after it. An exception inside a section only
		// sets the result to false: values assigned before it stay applied, and the next section
		// still runs.
		bool ret = true;
		// Read分に再接続
		stCryptMemory.Position = 0;

		using( BinaryReader rt = new BinaryReader( stCryptMemory )){
			// メモテリーの書式を最初にチェック
			if( ReadFileHeader( rt ) == false ){
				return( false );
			}
			try{
				// Same order as cryptWrite: status, request pools, sequence, shop, gimmick,
				// ranking.
				statusRead( rt );
				reqpoolRead( rt );
				sequenceRead( rt );
				ShopRead( rt );
				gimmickRead( rt );
                rankingRead( rt );
			}catch( Exception e ){
				ret = false;
			};

			// メモリストリーム解放
			stCryptMemory.Dispose();
			stCryptMemory = null;
		};
		// Read分に再接続
		stMemory.Position = 0;

		using( BinaryReader rt = new BinaryReader( stMemory )){
			// メモテリーの書式を最初にチェック
			if( ReadFileHeader( rt ) == false ){
				return( false );
			}
			try{
				// Skips the type value -10 that normalWrite writes after the header.
				rt.ReadInt32();
				medalRead( rt );
			}catch( Exception e ){
				ret = false;
			};

			// メモリストリーム解放
			stMemory.Dispose();
			stMemory = null;
		};
		return( ret );
	}



	// ステータスの書き込み
	private void statusWrite( System.IO.BinaryWriter st ){
		// Encrypted counters are saved as their cval; statusRead stores each one back as cval.
		st.Write( Status.CryptLevel.cval );
		st.Write( Status.CryptLevelExp.cval );
		st.Write( Status.CryptLevelExpPool.cval );
		st.Write( Status.LevelExpPoolFlg );
		st.Write( Status.CryptOrbNum.cval );
		st.Write( MedalMng.CryptMedalNum.cval );
		st.Write( MedalMng.CryptMedalBuyNum.cval );
		st.Write( MedalMng.CryptMedalMax.cval );
		st.Write( MedalMng.MedalObjCount );

		// Local save time as year, day of year, hour and minute; statusRead loads these into
		// MedalMng's BackRec fields.
		DateTime dtnow = System.DateTime.Now;
		st.Write( dtnow.Year );
		st.Write( dtnow.DayOfYear );
		st.Write( dtnow.Hour );
		st.Write( dtnow.Minute );
	}

    private void rankingWrite(System.IO.BinaryWriter st)
    {
        // Both cval and ckey of the ranking point are kept so that rankingRead can rebuild the
        // NetCryptInt from the same pair.
        st.Write( RankingManager.entryEventID );
        st.Write( RankingManager.RankingPointCrypt.cval );
        st.Write( RankingManager.RankingPointCrypt.ckey );
        st.Write( RankingManager.groupID );

    }

	// リクエストプールの書き込み
	private void reqpoolWrite( System.IO.BinaryWriter st ){
		int[] staArray;
		Queue<int> qu = MedalMng.ReqPool;
		staArray = qu.ToArray();
		// Each queue is saved as its count followed by its items from front to back, in the order
		// MedalMng.ReqPool, PeapleMng.ReqPool, PeapleMng.InPool; ToArray leaves the queues
		// unchanged.
		st.Write( qu.Count );
		for( int i=0 ; i<staArray.Length; ++i ){
			st.Write( staArray[i] );
		}

		qu = PeapleMng.ReqPool;
		staArray = qu.ToArray();
		st.Write( qu.Count );
		for( int i=0 ; i<staArray.Length; ++i ){
			st.Write( staArray[i] );
		}

		qu = PeapleMng.InPool;
		staArray = qu.ToArray();
		st.Write( qu.Count );
		for( int i=0 ; i<staArray.Length; ++i ){
			st.Write( staArray[i] );
		}
	}

	// 進行状態の書き込み
	private void sequenceWrite( System.IO.BinaryWriter st ){
		st.Write( Stage.StageLV.cval );
		st.Write( Stage.StageMax.cval );
		st.Write( Stage.EnemyLv.cval );
		st.Write( Stage.EnemyCount.cval );
		st.Write( Stage.State );
		st.Write( Stage.FeverShowerID );
		// シャワーの呼び出し回数
		st.Write( ShowerMng.ShowerID );
		// シャワーの状況バックアップ
		List<GameObject> showerList = ShowerMng.GetShowerList;
		// 数となる
		st.Write( showerList.Count );
		// Each shower takes six values: ID, TyusenType, SameNum, ShowerNum, MakeNum and
		// JackpotFlg, the last one a bool.
		for( int i=0 ; i<showerList.Count; ++i ){
			Shower shower = showerList[i].GetComponent<Shower>();
			st.Write( shower.ID );
			st.Write( shower.TyusenType );
			st.Write( shower.SameNum );
			st.Write( shower.ShowerNum );
			st.Write( shower.MakeNum );
			st.Write( shower.JackpotFlg );
		}
	}


	// メダルの書き込み
	private void medalWrite( System.IO.BinaryWriter st ){
		Transform medalParent = MedalMng.GetMedalParent();
		// Every IMedalBase under the medal parent is saved, with the count first so that medalRead
		// knows how many records follow.
		IMedalBase[] bs = medalParent.GetComponentsInChildren<IMedalBase>();
		// 数バックアップ
		st.Write( bs.Length );

		// バックアップ
		for( int i=0 ; i<bs.Length; ++i ){
			medalbaseWrite( st, bs[i] );
		}
	}

	// メダルベースの書き込み
	private void medalbaseWrite( System.IO.BinaryWriter st, IMedalBase medal ){
		// メダルタイプ
		st.Write( medal.SaveType.cval );
		// メダルインデックス
		st.Write( medal.SaveTypeIndex.cval );
		// メダルサブインデックス
		st.Write( medal.SaveTypeSubIndex.cval );
		// 生存時間
		st.Write( medal.Life );

		// サイド移動状態
		if( medal.sideMove != null ){
			// A 1 or 0 marker comes before optional data: the side-move position only when
			// sideMove exists, and below it the rise start and height only while rising, so
			// records vary in length.
			st.Write( 1 );
			st.Write( medal.sideMove.GetPosition().x );
			st.Write( medal.sideMove.GetPosition().y );
			st.Write( medal.sideMove.GetPosition().z );
		}else{
			st.Write( 0 );
		}
		// 演出処理状態(上昇演出)
		if( medal.IsPlayRiseMotion == true ){
			st.Write( 1 );
			st.Write( medal.RiseFirstPosition.x );
			st.Write( medal.RiseFirstPosition.y );
			st.Write( medal.RiseFirstPosition.z );
			st.Write( medal.RiseHeight );
		}else{
			st.Write( 0 );
		}

		// シャワー落下中
		st.Write( medal.showerFlg );
		st.Write( medal.showerVec.x );
		st.Write( medal.showerVec.y );
		st.Write( medal.showerVec.z );
		Rigidbody rigidbody = medal.gameObject.GetComponent<Rigidbody>();
		st.Write( rigidbody.isKinematic );
		// トランスフォーム情報
		st.Write( medal.transform.position.x );
		st.Write( medal.transform.position.y );
		st.Write( medal.transform.position.z );
		st.Write( medal.transform.eulerAngles.x );
		st.Write( medal.transform.eulerAngles.y );
		st.Write( medal.transform.eulerAngles.z );

	}

	// ショップの書き込み
	private void ShopWrite( System.IO.BinaryWriter st ){
		// 日付
		st.Write( ShopManager.DayTime.Year ); 
		// Each of the seven shop times is saved as year, month, day, hour and minute; seconds are
		// dropped.
		st.Write( ShopManager.DayTime.Month ); 
		st.Write( ShopManager.DayTime.Day ); 
		st.Write( ShopManager.DayTime.Hour ); 
		st.Write( ShopManager.DayTime.Minute ); 
		// 日付
		st.Write( ShopManager.Item1.Year ); 
		st.Write( ShopManager.Item1.Month ); 
		st.Write( ShopManager.Item1.Day ); 
		st.Write( ShopManager.Item1.Hour ); 
		st.Write( ShopManager.Item1.Minute ); 
		// 日付
		st.Write( ShopManager.Item2.Year ); 
		st.Write( ShopManager.Item2.Month ); 
		st.Write( ShopManager.Item2.Day ); 
		st.Write( ShopManager.Item2.Hour ); 
		st.Write( ShopManager.Item2.Minute ); 
		// 日付
		st.Write( ShopManager.Item3.Year ); 
		st.Write( ShopManager.Item3.Month ); 
		st.Write( ShopManager.Item3.Day ); 
		st.Write( ShopManager.Item3.Hour ); 
		st.Write( ShopManager.Item3.Minute ); 
		// 日付
		st.Write( ShopManager.Monster1.Year );
		st.Write( ShopManager.Monster1.Month ); 
		st.Write( ShopManager.Monster1.Day ); 
		st.Write( ShopManager.Monster1.Hour ); 
		st.Write( ShopManager.Monster1.Minute ); 
		// 日付
		st.Write( ShopManager.Monster2.Year );
		st.Write( ShopManager.Monster2.Month ); 
		st.Write( ShopManager.Monster2.Day ); 
		st.Write( ShopManager.Monster2.Hour ); 
		st.Write( ShopManager.Monster2.Minute ); 
		// 日付
		st.Write( ShopManager.Monster3.Year );
		st.Write( ShopManager.Monster3.Month ); 
		st.Write( ShopManager.Monster3.Day ); 
		st.Write( ShopManager.Monster3.Hour ); 
		st.Write( ShopManager.Monster3.Minute ); 
		// データ
		st.Write( ShopManager.MonsterData1 );
		st.Write( ShopManager.MonsterData2 );
		st.Write( ShopManager.MonsterData3 );
	}


	// ギミックの書き込み
	private void gimmickWrite( System.IO.BinaryWriter st ){
		// 壁　取得しているか
		st.Write( GimmickMng.IsWall() );
		// 壁　残り時間
		st.Write( GimmickMng.GetWallTime() );
		// 高速射出　取得しているか
		st.Write( GimmickMng.IsRapidFire() );
		// 高速射出　残り時間
		st.Write( GimmickMng.GetRapidFireTime() );
		// ゼウスの剣　取得しているか
		st.Write( GimmickMng.IsSwordEnable() );
		// ゼウスの剣　残り時間
		st.Write( GimmickMng.GetSwordZeusTime() );
		// コイン二倍　レベル
		st.Write( GimmickMng.IsCoinTwice() );
		// The coin-double flag and level are both always written; gimmickRead reads both and
		// applies the level only when the flag is set.
		st.Write( GimmickMng.GetCoinTwice() );
		// コイン二倍　残り時間
		st.Write( GimmickMng.GetCoinTwiceTime() );

		// 大渦巻　所得しているか
		st.Write( GimmickMng.IsMaelStromHave() );
		// 大渦巻　発動中
		st.Write( GimmickMng.IsMaelStromUse() );
		// 大渦巻　残り時間
		st.Write( GimmickMng.GetMaelStromTime() );

		// 設立お祝いのプールサイズ
		Queue<int> pool = GimmickMng.GetSweepPool();
		// Only the pool's count matters to the reader: gimmickRead discards each stored value and
		// calls GameSweep once per entry.
		st.Write( pool.Count );
		for( int i=0 ; i<pool.Count; ++i ){
			st.Write( (int)UnityEngine.Random.value*1000.0f );
		}
	}

	// ステータスの読み込み
	private void statusRead( System.IO.BinaryReader st ){
		// 本当に渡されたクラスだけ作る
		CryptInt crypt = new CryptInt((int)(UnityEngine.Random.value*1000.0f));
		// One CryptInt is reused for every field; it is a value type, so each assignment stores
		// its own copy of the value just read.
		crypt.cval = st.ReadInt32(); 
		Status.CryptLevel = crypt;
		crypt.cval = st.ReadInt32(); 
		Status.CryptLevelExp = crypt;
		crypt.cval = st.ReadInt32(); 
		Status.CryptLevelExpPool = crypt;
		Status.LevelExpPoolFlg = st.ReadInt32(); 
		crypt.cval = st.ReadInt32(); 
		Status.CryptOrbNum = crypt;

		crypt.cval = st.ReadInt32(); 
		MedalMng.CryptMedalNum = crypt;
		crypt.cval = st.ReadInt32(); 
		MedalMng.CryptMedalBuyNum = crypt;
		crypt.cval = st.ReadInt32(); 
		MedalMng.CryptMedalMax = crypt;
		// Plain ints here are read straight, without the reused CryptInt.
		MedalMng.MedalObjCount = st.ReadInt32(); 

		// セーブデータから時間を求める前準備
		MedalMng.BackRecYear = st.ReadInt32(); 
		MedalMng.BackRecDayOfYear = st.ReadInt32(); 
		MedalMng.BackRecHour = st.ReadInt32();
		MedalMng.BackRecMinute = st.ReadInt32();
	}
		
	// リクエストプールの読み込み
	private void reqpoolRead( System.IO.BinaryReader st ){
		Queue<int> qu = new Queue<int>();
		int num = st.ReadInt32();
		// A count of zero or less yields an empty queue; each manager's queue is replaced by a new
		// one rather than refilled.
		if( num > 0 ){
			for( int i=0 ; i<num; ++i ){
				qu.Enqueue( st.ReadInt32() );
			}
		}
		MedalMng.ReqPool = qu;

		qu = new Queue<int>();
		num = st.ReadInt32();
		if( num > 0 ){
			for( int i=0 ; i<num; ++i ){
				qu.Enqueue( st.ReadInt32() );
			}
		}
		PeapleMng.ReqPool = qu;

		qu = new Queue<int>();
		num = st.ReadInt32();
		if( num > 0 ){
			for( int i=0 ; i<num; ++i ){
				qu.Enqueue( st.ReadInt32() );
			}
		}
		PeapleMng.InPool = qu;
	}

	// 進行状態の読み込み
	private void sequenceRead( System.IO.BinaryReader st ){
		// 本当に渡されたクラスだけ作る
		CryptInt crypt = new CryptInt((int)(UnityEngine.Random.value*1000.0f));
		crypt.cval = st.ReadInt32(); 
		Stage.StageLV = crypt;
		crypt.cval = st.ReadInt32(); 
		Stage.StageMax = crypt;
		crypt.cval = st.ReadInt32(); 
		Stage.EnemyLv = crypt;
		crypt.cval = st.ReadInt32(); 
		Stage.EnemyCount = crypt;
		Stage.State = st.ReadInt32(); 
		Stage.FeverShowerID = st.ReadInt32(); 
		// シャワーを呼び出した回数
		int showerID = st.ReadInt32(); 
		// シャワーの状況復帰
		int cnt = st.ReadInt32(); 
		// 数となる
		for( int i=0 ; i<cnt; ++i ){
			int id = st.ReadInt32(); 
			int type = st.ReadInt32(); 
			int sameNum = st.ReadInt32(); 
			int showNum = st.ReadInt32();
			int makeNum = st.ReadInt32();
			bool jack = st.ReadBoolean();
			// Each shower is recreated through ShowerMng and the saved counters are pasted onto
			// it. ShowerMng.ShowerID is set only after the loop, so the saved value remains
			// whatever these requests did to it.
			Shower al;
			// The saved TyusenType is used only for non-jackpot showers; a jackpot shower is
			// requested through Jackpot(50) instead.
			if( jack == true ){
				// マジックナンバー
				al = ShowerMng.Jackpot( 50 );
			}else{
				al = ShowerMng.Req( type );
			}
			// データを張り付ける
			al.ID = id;
			al.SameNum = sameNum;
			al.ShowerNum = showNum;
			al.MakeNum = makeNum;
		}

		// ShowID調整数
		ShowerMng.ShowerID = showerID;
	}

	private void medalRead( System.IO.BinaryReader st ){
		// num is the count that medalWrite wrote first; each iteration creates one medal.
		int num = st.ReadInt32(); 
		for( int i=0 ; i<num; ++i ){
			medalbaseRead( st );
		}
	}

	// ベース読み込み
	private void medalbaseRead( System.IO.BinaryReader st ){
		// メダルタイプ
		MedalMng.SRequestDat dat;
		dat = new MedalMng.SRequestDat();

		// 本当に渡されたクラスだけ作る
		CryptInt crypt = new CryptInt((int)(UnityEngine.Random.value*1000.0f));
		// Type, index and sub-index were saved as cval; loading each into the one CryptInt and
		// reading val gives the values for the request.
		crypt.cval = st.ReadInt32();
		dat.Type = (MedalMng.EReqType)crypt.val;

		// メダルインデックス
		crypt.cval = st.ReadInt32();
		dat.Index = crypt.val;

		// メダルサブインデックス
		crypt.cval = st.ReadInt32();
		dat.SubParam = crypt.val;

		// メダルを作る
		GameObject go = MedalMng.CreateRequestItem( dat );
		// The medal is created from the request data before the remaining fields are applied to
		// it.
		IMedalBase ba = go.GetComponent<IMedalBase>();

		// 生存時間
		ba.Life = st.ReadInt32();

		// サイド移動状態
		int sideMove = st.ReadInt32();
		// A marker above 0 means three position floats follow; with 0 none are read.
		if( sideMove > 0 ){
            // サイド移動ステータスにする
			ba.PrizeMoveStart();
            // 現在位置取得
			Vector3 pos = new Vector3( 0,0,0 );
			{
			pos.x = st.ReadSingle();
			pos.y = st.ReadSingle();
			pos.z = st.ReadSingle();
			}
            // セット
			ba.sideMove.SetPosition( pos );
		}
		// 演出処理状態(上昇演出)
		int play = st.ReadInt32();
		// A marker above 0 means three start floats and the height follow; with 0 none are read.
		if( play > 0 ){
            // 上昇演出中
			ba.IsPlayRiseMotion = true;
			{
                // 開始地点
                Vector3 pos = new Vector3(0, 0, 0);
                pos.x = st.ReadSingle(); 
                pos.y = st.ReadSingle(); 
                pos.z = st.ReadSingle(); 
                ba.RiseFirstPosition = pos;
                // 上昇する高さ
                ba.RiseHeight = st.ReadSingle();
			}
		}else{
			ba.IsPlayRiseMotion = false;
		}

		// シャワー落下中
		ba.showerFlg = st.ReadBoolean();
		{
			Vector3 vec = new Vector3( 0,0,0 );
			vec.x = st.ReadSingle();
			vec.y = st.ReadSingle();
			vec.z = st.ReadSingle();
			ba.showerVec = vec;
		}
		// Order after the optional blocks: shower flag and vector, kinematic flag, position, Euler
		// angles, matching medalbaseWrite.
		Rigidbody rigidbody = ba.gameObject.GetComponent<Rigidbody>();
		rigidbody.isKinematic = st.ReadBoolean();
		{
			// トランスフォーム情報
			Vector3 vec = new Vector3( 0,0,0 );
			vec.x = st.ReadSingle();
			vec.y = st.ReadSingle();
			vec.z = st.ReadSingle();
			ba.transform.position = vec;
		}
		{
			// トランスフォーム情報
			Vector3 vec = new Vector3( 0,0,0 );
			vec.x = st.ReadSingle();
			vec.y = st.ReadSingle();
			vec.z = st.ReadSingle();
			ba.transform.eulerAngles = vec;
		}
	}

	// ショップの読み込み
	private void ShopRead( System.IO.BinaryReader st ){
		// 相対となった時間
		int year =	st.ReadInt32();
		int month =	st.ReadInt32();
		int day	 =	st.ReadInt32();
		int hour =	st.ReadInt32();
		int min  =	st.ReadInt32();
		// The DateTime constructor throws on an out-of-range field; DataWrite catches it and
		// returns false, with the shop times before it already set.
		ShopManager.DayTime = new DateTime( year, month, day, hour, min, 0 ); 
		// 日付
		year =	st.ReadInt32();
		month =	st.ReadInt32();
		day	 =	st.ReadInt32();
		hour =	st.ReadInt32();
		min  =	st.ReadInt32();
		ShopManager.Item1 = new DateTime( year, month, day, hour, min, 0 ); 
		// 日付
		year =	st.ReadInt32();
		month =	st.ReadInt32();
		day	 =	st.ReadInt32();
		hour =	st.ReadInt32();
		min  =	st.ReadInt32();
		ShopManager.Item2 = new DateTime( year, month, day, hour, min, 0 ); 
		// 日付
		year =	st.ReadInt32();
		month =	st.ReadInt32();
		day	 =	st.ReadInt32();
		hour =	st.ReadInt32();
		min  =	st.ReadInt32();
		ShopManager.Item3 = new DateTime( year, month, day, hour, min, 0 ); 

		// 日付
		year =	st.ReadInt32();
		month =	st.ReadInt32();
		day	 =	st.ReadInt32();
		hour =	st.ReadInt32();
		min  =	st.ReadInt32();
		ShopManager.Monster1 = new DateTime( year, month, day, hour, min, 0 ); 
		// 日付
		year =	st.ReadInt32();
		month =	st.ReadInt32();
		day	 =	st.ReadInt32();
		hour =	st.ReadInt32();
		min  =	st.ReadInt32();
		ShopManager.Monster2 = new DateTime( year, month, day, hour, min, 0 ); 
		// 日付
		year =	st.ReadInt32();
		month =	st.ReadInt32();
		day	 =	st.ReadInt32();
		hour =	st.ReadInt32();
		min  =	st.ReadInt32();
		ShopManager.Monster3 = new DateTime( year, month, day, hour, min, 0 ); 

		// データ
		int data =	st.ReadInt32();
		ShopManager.MonsterData1 = data;

		data =	st.ReadInt32();
		ShopManager.MonsterData2 = data;

		data =	st.ReadInt32();
		ShopManager.MonsterData3 = data;
	}


	// ギミックの読み込み
	private void gimmickRead( System.IO.BinaryReader st ){
		// 壁　取得しているか
		if( st.ReadBoolean() == true ){
			// 壁獲得
			GimmickMng.WallStart();
		}
		// 壁　残り時間
		GimmickMng.SetWallTime( st.ReadSingle() );
		// 高速射出　取得しているか
		if( st.ReadBoolean() == true ){
			// 高速射出獲得
			GimmickMng.RapidFireStart();
		}
		// 高速射出　残り時間
		GimmickMng.SetRapidFireTime( st.ReadSingle() );
		// ゼウスの剣　取得しているか
		if( st.ReadBoolean() == true ){
			// ゼウスの剣獲得
			GimmickMng.SwordEnable();
		}
		// ゼウスの剣　残り時間
		GimmickMng.SetSwordZeusTime( st.ReadSingle() );
		// コイン二倍　レベル
		bool tw = st.ReadBoolean();
		// The level is read even when the flag is false, which keeps the stream aligned.
		int twl = st.ReadInt32();
		if( tw == true ){
			GimmickMng.CoinTwiceUp( twl );
		}
		// コイン二倍　残り時間
		GimmickMng.SetCoinTwiceTime( st.ReadSingle() );
		// 大渦巻　所得しているか
		if( st.ReadBoolean() == true ){
			GimmickMng.MaelStromGet();
		}
		// 大渦巻　発動中
		if( st.ReadBoolean() == true ){
			GimmickMng.MaelStrom();
		}
		// 大渦巻　残り時間
		GimmickMng.SetMaelStromTime( st.ReadSingle() );

		// 設立お祝いのプールサイズ
		int num = st.ReadInt32();
		// Each stored value is discarded, so a count of 3 calls GameSweep three times.
		for( int i=0 ; i<num; ++i ){
			st.ReadInt32();
			GimmickMng.GameSweep();
		}

	}
    private void rankingRead(System.IO.BinaryReader st)
    {
        {
            RankingManager.entryEventID = st.ReadInt32();
        }
        {
            // Starts from zeros, then sets cval and ckey in the order rankingWrite saved them.
            NetCryptInt crypt = new NetCryptInt( 0, 0 );
            crypt.cval = st.ReadInt32();
            crypt.ckey = st.ReadInt32();
            RankingManager.RankingPointCrypt = crypt;
        }
        {
            RankingManager.groupID = st.ReadInt32();
        }
    }
}
