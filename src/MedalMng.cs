/*
 * Runs a single medal-pusher manager. It keeps the player's free and bought medal counts in
 * CryptInt form, refills free medals over play time and for time spent away, and turns medal-get
 * chains and external requests into prize objects spawned on the field. Static members forward to
 * the one instance made in Awake and fall back to fixed defaults when none exists. Prize requests
 * flow through two queues: forceReq is served first, then reqPool, whose entries are positions in
 * prizeReqTbl that createRandomItem resolves into a concrete prefab. Spawned objects are parented
 * under MedalParent, which allDestoryMedal clears.
 */
using System.Collections.Generic;
using UnityEngine;

public class MedalMng : MonoBehaviour {
	public enum EReqType {
		EREQ_BONUS,
		EREQ_EXP,
		EREQ_ITEM,
		EREQ_MONSTER,
		EREQ_STATUE,
		EREQ_NORMAL,
		EREQ_TOWER,
		EREQ_ORB,
	};
	public enum EExeType {
		EXE_MOVER,
		EXE_SHOWER,
		EXE_POCKET,
	};
	/// <summary>
	/// One prize request. Type picks the prefab array and Index the element in it, exeType picks
	/// how a forced request enters the field, and SubParam carries the monster number for statues.
	/// </summary>
	public struct SRequestDat {
		public EExeType exeType;
		public EReqType Type;
		public int Index;
		public int SubParam;
	};
	/// <summary>
	/// Only Prize[0] is ever read, as the list of monster prize prefabs.
	/// </summary>
	[System.Serializable]
	public class PrizeList {
		public GameObject[] prize = null;
	};
	// parameter -----
	private float recoverSec = 30.0f;
	/// <summary>
	/// Number of medal gets that must land within medalGetChainSecMax of the first one to queue one
	/// prize request.
	/// </summary>
	private int medalGetCntMax = 4;
	private float medalGetChainSecMax = 3.0f;
	/// <summary>
	/// Cap on pending table requests; reqPrizeItem drops any request beyond it.
	/// </summary>
	private int reqPoolMax = 11;
	/// <summary>
	/// Spawning a mover sets queueSec to queueBaseSec - queueSubSec, that is 2.4 seconds, before
	/// the next spawn.
	/// </summary>
	private float queueBaseSec = 3.1f;
	private float queueSubSec = 0.7f;
	/// <summary>
	/// Cumulative thresholds for rnd in 0..99; the first entry that rnd does not exceed gives the
	/// MedalBonus index. For example, rnd 40 passes 35 but not 45, giving index 1, and rnd 96 to 99
	/// reach index 5. Indices 0 to 2 become EXP medals and 3 to 5 become bonus medals, so rnd 0 to
	/// 50 yields EXP.
	/// </summary>
	private int[] medalBonusRate = new int[] { 35, 45, 50, 85, 95, 100 };
	/// <summary>
	/// Cyclic prize schedule walked by medalObjCount; its length sets medalObjMax in Start. BONUS
	/// and EXP entries are handled alike, since both roll medalBonusRate.
	/// </summary>
	private EReqType[] prizeReqTbl = new EReqType[] {
		EReqType.EREQ_MONSTER,		// 1
		EReqType.EREQ_BONUS,		// 1
		EReqType.EREQ_BONUS,		// 2
		EReqType.EREQ_BONUS,		// 3

		EReqType.EREQ_MONSTER,		// 2
		EReqType.EREQ_EXP,			// 1
		EReqType.EREQ_EXP,			// 2
		EReqType.EREQ_ITEM,			// 1

		EReqType.EREQ_MONSTER,		// 3
		EReqType.EREQ_EXP,			// 3
		EReqType.EREQ_BONUS,		// 4
		EReqType.EREQ_BONUS,		// 5
		EReqType.EREQ_BONUS,		// 6

		EReqType.EREQ_MONSTER,		// 4
		EReqType.EREQ_EXP,			// 4
		EReqType.EREQ_MONSTER,		// 5
		EReqType.EREQ_ITEM,			// 2

		EReqType.EREQ_BONUS,		// 7
		EReqType.EREQ_STATUE,		// 1
		EReqType.EREQ_MONSTER,		// 6
		EReqType.EREQ_BONUS,		// 8
		EReqType.EREQ_BONUS,		// 9
		EReqType.EREQ_BONUS,		// 10

		EReqType.EREQ_MONSTER,		// 7
		EReqType.EREQ_EXP,			// 5
		EReqType.EREQ_EXP,			// 6
		EReqType.EREQ_ITEM,			// 3
		EReqType.EREQ_MONSTER,		// 8
		EReqType.EREQ_EXP,			// 7
		EReqType.EREQ_BONUS,		// 11
		EReqType.EREQ_BONUS,		// 12
		EReqType.EREQ_BONUS,		// 13

		EReqType.EREQ_MONSTER,		// 9
		EReqType.EREQ_EXP,			// 8
		EReqType.EREQ_MONSTER,		// 10
		EReqType.EREQ_ITEM,			// 4
		EReqType.EREQ_BONUS,		// 14
	};
	/// <summary>
	/// Set by the first Awake; every static member checks it before use.
	/// </summary>
	public static MedalMng instance = null;
	/// <summary>
	/// Parent of every spawned prize and tower medal, and the root that allDestoryMedal searches.
	/// </summary>
	public GameObject MedalParent = null;
	/// <summary>
	/// Read for shot readiness, for the stock shown in the UI and for TotalShotCount.
	/// </summary>
	public MedalShooter Shoot = null;
	public Transform UIRoot = null;

	// 非表示パラメータ -- 
	private CryptInt medalNum;
	private CryptInt medalBuyNum;
	private CryptInt medalMax;
	private float recoverTime = 0.0f;
	private int backRecYear = 0;
	private int backRecDayOfYear = 0;
	private int backRecHour = 0;
	private int backRecMinute = 0;
	private int medalGetCnt = 0;
	private float medalGetChainSec = 0.0f;
	/// <summary>
	/// Next prizeReqTbl position to enqueue; reqPrizeItem wraps it modulo medalObjMax.
	/// </summary>
	private int medalObjCount = 0;
	private int medalObjMax = 0;
	/// <summary>
	/// Holds prizeReqTbl positions rather than types; createRandomItem resolves them when dequeued.
	/// </summary>
	private Queue<int> reqPool = null;
	private int medalLineMax = 6;				// メダル補充ライン.
	/// <summary>
	/// Countdown to the next spawn. It keeps going negative while both queues are empty, so the
	/// next request spawns on the frame it becomes available.
	/// </summary>
	private float queueSec = 0.0f;
	private Vector3 medalLinePos = new Vector3( -16.0f, 3.0f, 1.2f );
	private float medalLineOffsetY = -0.5f;
	private float medalLineOffsetZ = -1.0f;
	/// <summary>
	/// Six spawn points filled in Start; medalLineIdx rotates through them, one per moving prize.
	/// </summary>
	private Vector3[] medalLineTbl = null;
	private int medalLineIdx = 0;
	private Queue<SRequestDat> forceReq = null;

	// ------------------

	// メダル関係参照用.
	public static CryptInt CryptMedalNum{
		// With no instance these getters return fixed defaults and the setters do nothing.
		get { if(instance!=null){ return instance.medalNum; } return new CryptInt(100); }
		set { if(instance!=null){ instance.medalNum = value; } }
	}
	public static CryptInt CryptMedalBuyNum{
		get { if(instance!=null){ return instance.medalBuyNum; } return new CryptInt(0); }
		set { if(instance!=null){ instance.medalBuyNum = value; } }
	}
	public static CryptInt CryptMedalMax{
		get { if(instance!=null){ return instance.medalMax; } return new CryptInt(500); }
		set { if(instance!=null){ instance.medalMax = value; } }
	}
	public static int BackRecYear{
		get { if(instance!=null){ return instance.backRecYear; } return 2017; }
		set { if(instance!=null){ instance.backRecYear = value; } }
	}
	public static int BackRecDayOfYear{
		get { if(instance!=null){ return instance.backRecDayOfYear; } return 1; }
		set { if(instance!=null){ instance.backRecDayOfYear = value; } }
	}
	public static int BackRecHour{
		get { if(instance!=null){ return instance.backRecHour; } return 1; }
		set { if(instance!=null){ instance.backRecHour = value; } }
	}
	public static int BackRecMinute{
		get { if(instance!=null){ return instance.backRecMinute; } return 1; }
		set { if(instance!=null){ instance.backRecMinute = value; } }
	}
	public static int MedalObjCount{
		get { if(instance!=null){ return instance.medalObjCount; } return 0; }
		set { if(instance!=null){ instance.medalObjCount = value; } }
	}
	public static Queue<int> ReqPool{
		// Without an instance this returns a fresh empty queue, so anything enqueued into it is
		// lost.
		get { if(instance!=null){ return instance.reqPool; } return new Queue<int>(); }
		set { if(instance!=null){ instance.reqPool = value; } }
	}
	public static int TotalShotCount{
		get { if(instance!=null){ return instance.Shoot.TotalShotCount; } return 0; }
	}
	// -------

	public static Transform GetMedalParent()
	{
		if( instance != null ){ return instance.MedalParent.transform; }
		return null;
	}

	/// <summary>
	/// Total spendable medals: free plus bought.
	/// </summary>
	public static int GetTotalMedalNum()
	{
		int num = 0;
		if( instance != null ){
			return instance.medalNum.val + instance.medalBuyNum.val;
		}
		return num;
	}
	public static int GetMedalNum()
	{
		int num = 0;
		if( instance != null ){
			return instance.medalNum.val;
		}
		return num;
	}
	public static int GetBuyMedalNum()
	{
		int num = 0;
		if( instance != null ){
			return instance.medalBuyNum.val;
		}
		return num;
	}
	public static void AddBuyMedal( int add )
	{
		if( instance != null ){
			instance.medalBuyNum.val += add;
		}
	}
	/// <summary>
	/// Both signs go to coinCount, which decides the split between free and bought medals.
	/// </summary>
	public static void CoinCount( int add )
	{
		if( instance != null ){
			if( add < 0 ){
				instance.coinCount( add );
			} else {
				instance.coinCount( add );
			}
		}
	}
	/// <summary>
	/// Raises the free-medal cap medalMax by add; the medal count itself is unchanged.
	/// </summary>
	public static void AddRecoverCoin( CryptInt add )
	{
		if( instance != null ){ instance.addRecoverCoin( add ); }
	}
	public static void MadalGetCounter()
	{
		if( instance != null ){ instance.medalGetCounter(); }
	}
	public static void ReqPrizeItem()
	{
		if( instance != null ){ instance.reqPrizeItem(); }
	}
	public static void ReqForceItem( int exetype, int reqtype, int index, int sub )
	{
		if( instance != null ){ instance.reqForceItem( exetype, reqtype, index, sub ); }
	}
	/// <summary>
	/// Only levels 1 to 3 reach ShowerMng, and other values do nothing. This method does not need
	/// an instance.
	/// </summary>
	public static void ReqBonusMedal( int lv )
	{
		switch( lv )
		{
			case 1:	ShowerMng.Req( 1 );	break;
			case 2:	ShowerMng.Req( 2 );	break;
			case 3:	ShowerMng.Req( 3 );	break;
		}
	}

	/// <summary>
	/// Levels other than 1 to 3 grant nothing.
	/// </summary>
	public static void ReqExpMedal( int lv )
	{
		if( instance == null ){ return; }
		switch( lv )
		{
			case 1: instance.expMedal( lv );	break;
			case 2: instance.expMedal( lv );	break;
			case 3: instance.expMedal( lv );	break;
		}
	}
	public static bool IsMedalShootOK()
	{
		if( instance != null ){ return instance.Shoot.IsShotOK; }
		return false;
	}
	public static GameObject CreateRequestItem( SRequestDat req )
	{
		if( instance != null ){
			// Spawned at the world origin and not started moving.
			return instance.createRequestItem( req, new Vector3(0.0f, 0.0f, 0.0f) );
		}
		return null;
	}
	public static void AllDestoryMedal()
	{
		if( instance != null ){ instance.allDestoryMedal(); }
	}

	public static void OrbMake()
	{
		if( instance != null ){
			Vector3 pos = new Vector3( 0, 8, 12 );
			SRequestDat req;
			req = new SRequestDat();
			req.Type = EReqType.EREQ_ORB;
			instance.createRequestItem( req, pos );
		}
	}

	public static void TowerRandomMake( float time )
	{
		if( instance != null ){
			instance.towerRandomMake( time );
		}
	}

	/// <summary>
	/// The first MedalMng becomes instance and starts with 500 free medals, 0 bought and a cap of
	/// 500; load may replace the counts later. Any later copy destroys its whole GameObject.
	/// </summary>
	void Awake()
	{
		if( instance == null ){
			instance = this.gameObject.GetComponent<MedalMng>();
			medalNum = new CryptInt(500);
			medalBuyNum = new CryptInt(0);
			medalMax = new CryptInt(500);
			reqPool = new Queue<int>();
			forceReq = new Queue<SRequestDat>();
			medalObjCount = 0;
		} else {
			Destroy( this.gameObject );
		}
	}

	/// <summary>
	/// Parents child under the manager's own transform, not under MedalParent.
	/// </summary>
	public static void SetParent( Transform child )
	{
		if( instance != null ){
			child.parent = instance.transform;
		}
	}
	void Start()
	{
		recoverTime = 0.0f;
		medalObjMax = prizeReqTbl.Length;
		// col*row has to equal medalLineMax, because slots are written at i*row+j and read modulo
		// medalLineMax. Row j drops 0.5 per row, and column i moves by half of medalLineOffsetZ.
		// For example, i=1 and j=1 give slot 3 at (-16, 2.5, 0.7).
		int col = 3;
		int row = 2;
		medalLineTbl = new Vector3[ medalLineMax ];
		for( int i=0; i<col; i++ ){
			for( int j=0; j<row; j++ ){
				medalLineTbl[ i*row + j ] = new Vector3(
					medalLinePos.x,
					medalLinePos.y + (medalLineOffsetY * j),
					medalLinePos.z + (i * medalLineOffsetZ*0.5f)
				);
			}
		}
	}

	void Update()
	{
		load();
		setUI();
		autoRecover();
		medalGetChainExe();
		createPrizeItem();
	}

	/// <summary>
	/// The body runs once, on the first frame LocalFileMng reports loaded. Away-time coins are
	/// added first. When BCProfile.DatabaseRecover is set and its coin count is non-negative, the
	/// profile counts then overwrite both totals, which discards that away-time gain.
	/// </summary>
	void load()
	{
		if( isLoadEnd ){ return; }
		if( LocalFileMng.FileLoaded() == false ){ return; }
		if( LocalFileMng.IsFileExists() ){
			// The BackRec* fields read here change only through the static setters; left at 0, the
			// year term alone reaches the cap.
			addBackGroundCoin();
		}
		if( BCProfile.DatabaseRecover == true ){
			if( BCProfile.CoinNum.val >= 0 ){
				medalNum.val = BCProfile.CoinNum.val;
				medalBuyNum.val = BCProfile.BuyCoinNum.val;
			}
		}
		isLoadEnd = true;
	}

	void setUI()
	{
		GameUI.SetCoinNum( GetTotalMedalNum() );
		GameUI.SetStockCoin( Shoot.ShotNum );
	}

	/// <summary>
	/// Positive amounts go to free medals with no cap check. Negative amounts spend free medals
	/// first and carry the rest onto bought ones. For example, free 3, bought 10 and add -5 give
	/// 3-5=-2, so bought becomes 8 and free becomes 0. With no free medals, the whole amount comes
	/// off bought medals, floored at 0.
	/// </summary>
	void coinCount( int add )
	{
		if( add < 0 ){
			if( medalNum.val > 0 ){
				if( medalNum.val + add < 0 ){
					medalBuyNum.val += ( medalNum.val + add );
					medalNum.val = 0;
				} else {
					medalNum.val += add;
				}
			} else {
				medalBuyNum.val += add;
				if( medalBuyNum.val < 0 ){
					medalBuyNum.val = 0;
				}
			}
		} else {
			medalNum.val += add;
		}
	}

	void autoRecover()
	{
		// CoinRecoverLevel 1 to 7 shortens the 30-second interval; any other level leaves
		// recoverSec at the value it was last set to.
		switch( MonsterStatus.CoinRecoverLevel() )
		{
			case 1:	recoverSec = 29.0f;	break;
			case 2:	recoverSec = 28.0f;	break;
			case 3:	recoverSec = 27.0f;	break;
			case 4:	recoverSec = 26.0f;	break;
			case 5:	recoverSec = 24.0f;	break;
			case 6:	recoverSec = 22.0f;	break;
			case 7:	recoverSec = 20.0f;	break;
		}
		// Time spent past recoverSec is dropped when the timer resets, so at most one medal is
		// recovered per frame.
		recoverTime += TimeMng.DeltaTime( TimeMng.Type.PLAYTIME );
		if( recoverTime >= recoverSec ){
			recoverTime = 0.0f;
			// The increment is undone when it would pass medalMax, so timed recovery never lifts
			// free medals above the cap.
			medalNum.val ++;
			if( medalNum.val > medalMax.val ){
				medalNum.val --;
			}
		}
	}
	void addRecoverCoin( CryptInt add )
	{
		medalMax.val += add.val;
	}
	/// <summary>
	/// Only runs below the cap, and the away-time gain is clipped to the gap. For example, max 500,
	/// free 480 and a gain of 50 add 20. A zero or negative gain adds nothing.
	/// </summary>
	void addBackGroundCoin()
	{
		if( medalNum.val < medalMax.val ){
			int rec = backgroundRecverCoin();
			if( rec > 0 && (medalMax.val - medalNum.val) > 0 ){
				if( rec > ( medalMax.val - medalNum.val ) ){
					rec = medalMax.val - medalNum.val;
				}
			} else {
				rec = 0;
			}
			coinCount( rec );
			if( medalNum.val > medalMax.val ){
				medalNum.val = medalMax.val;
			}
			Debug.Log( "back coin : " + rec );
		}
	}
	/// <summary>
	/// Minutes away are estimated one component at a time. The year difference (counted as 365
	/// days), the day-of-year, hour and minute differences are each converted and divided by
	/// recoverMin separately with truncation, so terms can be negative. Example with recoverMin 8,
	/// saved day 100 at 23:50 and now day 101 at 00:10: 1440/8=180, -1380/8=-172 and -40/8=-5 give
	/// a total of 3, which is doubled to 6.
	/// </summary>
	int backgroundRecverCoin()
	{
		int add = 0;
		// Minutes per coin while the app was closed.
		int recoverMin = 8;
		switch( MonsterStatus.CoinRecoverLevel() )
		{
			case 1:	recoverMin = 7;	break;
			case 2:	recoverMin = 7;	break;
			case 3:	recoverMin = 6;	break;
			case 4:	recoverMin = 6;	break;
			case 5:	recoverMin = 5;	break;
			case 6:	recoverMin = 4;	break;
			case 7:	recoverMin = 3;	break;
		}
		System.DateTime now = System.DateTime.Now;
		int diff = now.Year - backRecYear;
		add += diff * 365 * 24 * 60 / recoverMin;
		diff = now.DayOfYear - backRecDayOfYear;
		add += diff * 24 * 60 / recoverMin;
		diff = now.Hour - backRecHour;
		add += diff * 60 / recoverMin;
		diff = now.Minute - backRecMinute;
		add += diff / recoverMin;
		// 救済措置
		add *= 2;

		// MaxValueを超えていたら、MaxValueをあげる。
		if( add >= medalMax.val ){
			add = medalMax.val;
		}

		// A negative result, from a clock earlier than the saved time, is returned as is and
		// treated as zero by addBackGroundCoin.
		return add;
	}
	/// <summary>
	/// The get that reaches medalGetCntMax queues one table request and starts a fresh chain.
	/// </summary>
	void medalGetCounter()
	{
		medalGetCnt ++;
		if( medalGetCnt >= medalGetCntMax ){
			medalGetCnt = 0;
			// The next chain gets its full window.
			medalGetChainSec = 0.0f;
			reqPrizeItem();
		}
	}
	/// <summary>
	/// The window runs on GAMETIME from the first get of a chain, and later gets do not extend it.
	/// Four gets must land within 3 seconds of the first, or the count is discarded.
	/// </summary>
	void medalGetChainExe()
	{
		if( medalGetCnt <= 0 ){ return; }
		medalGetChainSec += TimeMng.DeltaTime( TimeMng.Type.GAMETIME );
		if( medalGetChainSec >= medalGetChainSecMax ){
			medalGetCnt = 0;
			medalGetChainSec = 0.0f;
		}
	}

	void reqPrizeItem()
	{
		// With the pool full, the request is dropped and the table position stays put, so the
		// schedule resumes where it stopped.
		if( reqPool.Count >= reqPoolMax ){ return; }
		reqPool.Enqueue( medalObjCount );
		medalObjCount = ( medalObjCount + 1 ) % medalObjMax;
	}

	/// <summary>
	/// Values are cast straight to the enums; one that matches no case later produces no object.
	/// </summary>
	void reqForceItem( int exetype, int reqtype, int index, int sub )
	{
		SRequestDat req;
		req = new SRequestDat();
		req.exeType = (EExeType)exetype;
		req.Type = (EReqType)reqtype;
		req.Index = index;
		req.SubParam = sub;
		forceReq.Enqueue( req );
	}

	/// <summary>
	/// At most one request is served per call, and only once the delay has run out; forced requests
	/// always go before table requests.
	/// </summary>
	void createPrizeItem()
	{
		queueSec -= Time.deltaTime;
		if( queueSec > 0.0f ){ return; }
		if( forceReq.Count > 0 ){
			createForceItem();		// 強制メダル(予約メダル)を先に実行.
		} else {
			createRandomItem();		// 通常メダル.
		}
	}
	/// <summary>
	/// Dequeues one table position, turns its type into a concrete request and spawns it as a mover
	/// at the current line slot, then advances the slot and restarts the delay. While the pool is
	/// empty it does nothing and queueSec stays expired.
	/// </summary>
	void createRandomItem()
	{
		bool reqAgain = false;
		if( reqPool.Count > 0 ){
			int emptyNum = MonsterStatus.EmptySlot();
			int medalObjNum = reqPool.Dequeue();
			int objIndex = 0;
			int rnd = Random.Range(0,100);
			GameObject obj = null;
			SRequestDat req;
			req = new SRequestDat();
			switch( prizeReqTbl[ medalObjNum ] )
			{
				case EReqType.EREQ_BONUS:
				case EReqType.EREQ_EXP:
					//どちらかを生み出す.
					for( int i=0; i<medalBonusRate.Length; i++ ){
						if( rnd <= medalBonusRate[i] ){
							objIndex = i;
							break;
						}
					}
					// Covers a MedalBonus array shorter than medalBonusRate by folding the higher
					// rolls onto its last prefab.
					if( objIndex >= MedalBonus.Length ){
						objIndex = MedalBonus.Length - 1;
					}
					if( objIndex <= 2 ){
						req.Type = EReqType.EREQ_EXP;
					} else {
						req.Type = EReqType.EREQ_BONUS;
					}
					req.Index = objIndex;
					createRequestMover( req, medalLineTbl[ medalLineIdx ] );
					break;
				case EReqType.EREQ_ITEM:
					objIndex = Random.Range( 0, Item.Length );
					if( objIndex >= Item.Length ){
						objIndex = Item.Length - 1;
					}
					req.Type = EReqType.EREQ_ITEM;
					req.Index = objIndex;
					createRequestMover( req, medalLineTbl[ medalLineIdx ] );
					break;
				case EReqType.EREQ_MONSTER:
					// emptyNum is the first free team slot, so the index is picked among the filled
					// slots before it (any slot when the team is full). With an empty team no medal is
					// made: a fresh table request is queued and this runs again in the same frame.
					if( emptyNum == 0 ){ reqAgain = true; break; }
					else if( emptyNum >= 1 ){
						objIndex = Random.Range( 0, emptyNum );
					} else {
						objIndex = Random.Range( 0, Prize[0].prize.Length );
					}
					req.Type = EReqType.EREQ_MONSTER;
					req.Index = objIndex;
					createRequestMover( req, medalLineTbl[ medalLineIdx ] );
					break;
				case EReqType.EREQ_STATUE:
					// TyusenStatue returns a monster number. Its BaseType picks the statue prefab,
					// and the number itself travels in SubParam so that createRequestItem can look
					// the data up again for Statue.Make.
					int ty = TyusenStatue();
					MonsterData data = MonsterTbl.Instance.GetData( ty );
					req.Type = EReqType.EREQ_STATUE;
					req.Index = data.BaseType;
					req.SubParam = ty;						// おっぱいの大きさヒント用.
					createRequestMover( req, medalLineTbl[ medalLineIdx ] );
					break;
			}
			if( reqAgain ){		// モンスターを引いて、モンスターがいない時用.
				// The dequeue above guarantees room in the pool, so this re-request is never
				// dropped. The retry serves the head of the pool, which may be an older entry
				// rather than the one just added. After the retry returns, the slot index advances
				// a second time.
				reqPrizeItem();
				createRandomItem();
			}
			medalLineIdx = ( medalLineIdx + 1 ) % medalLineMax;
			queueSec = queueBaseSec - queueSubSec;
		}
	}
	/// <summary>
	/// MOVER requests use and advance the line slot and restart the spawn delay. POCKET requests
	/// drop from a fixed point and leave the delay expired, so queued pocket items appear one per
	/// frame.
	/// </summary>
	void createForceItem()
	{
		if( forceReq.Count <= 0 ){ return; }
		SRequestDat req = forceReq.Dequeue();
		switch( req.exeType )
		{
			case EExeType.EXE_MOVER:		// 流れてくるアイテム.
				createRequestMover( req, medalLineTbl[ medalLineIdx ] );
				medalLineIdx = ( medalLineIdx + 1 ) % medalLineMax;
				queueSec = queueBaseSec - queueSubSec;
				break;
			case EExeType.EXE_POCKET:		// 落下アイテム.
				Vector3 pos = new Vector3( 0, 5.0f, -6.0f );
				createRequestItem( req, pos );
				break;
		}
	}

	/// <summary>
	/// createRequestItem returns null when Type matches no case, and then nothing is started.
	/// </summary>
	void createRequestMover( SRequestDat req, Vector3 pos )
	{
		GameObject obj = createRequestItem( req, pos );
		if( obj != null ){
			obj.GetComponent<IMedalBase>().PrizeMoveStart();
		}
	}

	/// <summary>
	/// Type chooses the prefab array and Index the element in it; STATUE instead takes its prefab
	/// from the monster data named by SubParam. Rotation and scale are set before parenting, and
	/// assigning transform.parent keeps world values, so they hold whatever MedalParent's own
	/// transform is.
	/// </summary>
	GameObject createRequestItem( SRequestDat req, Vector3 pos )
	{
		GameObject obj = null;
		switch( req.Type )
		{
			case EReqType.EREQ_BONUS:
				obj = Instantiate( MedalBonus[req.Index], pos, Quaternion.identity );
				obj.transform.localEulerAngles = new Vector3( 270.0f, 0.0f, 0.0f );
				obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				obj.transform.parent = MedalParent.transform;
				break;
			case EReqType.EREQ_EXP:
				obj = Instantiate( MedalBonus[req.Index], pos, Quaternion.identity );
				obj.transform.localEulerAngles = new Vector3( 270.0f, 0.0f, 0.0f );
				obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				obj.transform.parent = MedalParent.transform;
				break;
			case EReqType.EREQ_ITEM:
				obj = Instantiate( Item[req.Index], pos, Quaternion.identity );
				obj.transform.localEulerAngles = new Vector3( 270.0f, 0.0f, 0.0f );
				obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				obj.transform.parent = MedalParent.transform;
				break;
			case EReqType.EREQ_MONSTER:
				obj = Instantiate( Prize[0].prize[req.Index], pos, Quaternion.identity );
				obj.transform.localEulerAngles = new Vector3( 270.0f, 0.0f, 0.0f );
				obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				obj.transform.parent = MedalParent.transform;
				break;
			case EReqType.EREQ_STATUE:
				MonsterData data = MonsterTbl.Instance.GetData( req.SubParam );
				obj = Instantiate( Statue[data.BaseType], pos, Quaternion.identity );
				obj.transform.parent = MedalParent.transform;
				obj.GetComponent<Statue>().Make( req.SubParam );
				break;
			case EReqType.EREQ_NORMAL:
				obj = Instantiate( NormalMedal, pos, Quaternion.identity );
				obj.transform.localEulerAngles = new Vector3( 270.0f, 0.0f, 0.0f );
				obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				obj.transform.parent = MedalParent.transform;
				break;
			case EReqType.EREQ_TOWER:
				obj = Instantiate( TowerMedal[req.Index], pos, Quaternion.identity );
				obj.transform.localEulerAngles = new Vector3( 270.0f, 0.0f, 0.0f );
				obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				obj.transform.parent = MedalParent.transform;
				break;
			case EReqType.EREQ_ORB:
				obj = Instantiate( OrbPrefab, pos, Quaternion.identity );
				obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				obj.transform.parent = MedalParent.transform;
				break;
		}
		return obj;
	}
	/// <summary>
	/// Exp gained is basePlus + floor(level × plus100), with level capped at 667, then scaled by
	/// BonusUpLevel 1 to 7 and truncated. For example, lv 2 at player level 50 gives 7 + floor(10)
	/// = 17, and BonusUpLevel 3 makes that 22.1, granted as 22.
	/// </summary>
	void expMedal( int lv )
	{
		int basePlus = 5;
		float plus100 = 0.2f;
		switch( lv )
		{
			case 1: basePlus = 5; plus100 = 0.1f; break;
			case 2: basePlus = 7; plus100 = 0.2f; break;
			case 3: basePlus = 10; plus100 = 0.3f; break;
		}
		float level = (float)Status.Level;
		if( level >= 667.0f ){ level = 667.0f; }	// MAXレベルキャップ

		float add = basePlus + Mathf.FloorToInt( level * plus100 );
		switch( MonsterStatus.BonusUpLevel() )
		{
			case 1:		add *= 1.1f;	break;
			case 2:		add *= 1.2f;	break;
			case 3:		add *= 1.3f;	break;
			case 4:		add *= 1.4f;	break;
			case 5:		add *= 1.5f;	break;
			case 6:		add *= 1.6f;	break;
			case 7:		add *= 1.7f;	break;
		}
		Status.AddExp( new CryptInt( (int)add ) );
	}

	void allDestoryMedal()
	{
		// GetComponentsInChildren without includeInactive skips inactive objects, so only active
		// medals are destroyed.
		IMedalBase[] objs = MedalParent.GetComponentsInChildren<IMedalBase>();
		for( int i=0; i<objs.Length; i++ ){
			Destroy( objs[i].gameObject );
		}
	}

	int TyusenStatue()
	{
		int getStatue = 0;
		int[] TyusenRate = new int[5];

		// The row is chosen by Status.Level band. Below level 10 the fifth rate keeps the array
		// default of 0, so the top rarity cannot be drawn. For example, at level 15 a roll of 850
		// passes 700 but not 900, giving rarity 1.
		if (Status.Level < 10) {
			TyusenRate [0] = 800;
			TyusenRate [1] = 140;
			TyusenRate [2] = 55;
			TyusenRate [3] = 5;
		} else if(Status.Level < 20) {
			TyusenRate [0] = 700;
			TyusenRate [1] = 200;
			TyusenRate [2] = 95;
			TyusenRate [3] = 4;
			TyusenRate [4] = 1;
		} else if(Status.Level < 50) {
			TyusenRate [0] = 400;
			TyusenRate [1] = 300;
			TyusenRate [2] = 250;
			TyusenRate [3] = 45;
			TyusenRate [4] = 5;
		} else if(Status.Level < 100) {
			TyusenRate [0] = 300;
			TyusenRate [1] = 300;
			TyusenRate [2] = 300;
			TyusenRate [3] = 70;
			TyusenRate [4] = 30;
		} else {
			TyusenRate [0] = 200;
			TyusenRate [1] = 300;
			TyusenRate [2] = 350;
			TyusenRate [3] = 100;
			TyusenRate [4] = 50;
		}

		// rnd is an integer from 0 to 999. The tier is the first whose running sum of rates is
		// above it (each row sums to 1000), and one monster of that rarity is then drawn at random.
		float rnd = Random.Range (0, 1000);
		int rateTotal = 0;

		for( int i=0; i<5; i++ ){
			rateTotal += TyusenRate [i];
			if (rnd < rateTotal) {
				getStatue =i;
				break;
			}
		}
		List<int> targetList= MonsterTbl.Instance.GetRarityList(getStatue);
		int select = Random.Range (0, targetList.Count);
		if (select >= targetList.Count) {
			select = 0;
		}
		int nNumber =targetList[select];

		return nNumber;
	}

	/// <summary>
	/// Positions taken in the current towerMake call; both arrays are rebuilt on every call.
	/// </summary>
	int[] towerPosX;
	int[] towerPosY;

	/// <summary>
	/// Places num tower medals on distinct integer grid points and retries a draw (i--) whenever
	/// checkTowerMedal finds the point taken. X truncates a float in [-2,2] toward zero, so 0
	/// covers the whole open interval (-1,1). Z truncates [1,4.5] to 1 through 4, where 4 comes
	/// only from [4,4.5].
	/// </summary>
	void towerMake( int num, float time )
	{
		towerPosX = new int[num];
		towerPosY = new int[num];

		for( int i=0; i<num; i++ ){
			// -1 marks an unfilled slot, and since Z is never below 1 these slots never count as
			// taken.
			towerPosX [i] = -1;
			towerPosY [i] = -1;
		}

		for( int i=0; i<num; i++){
			int	randumX = (int)Random.Range (-2f, 2f);
			int randumZ = (int)Random.Range (1f, 4.5f);


			if( checkTowerMedal( randumX, randumZ, num ) ){
				i--;
			} else {
				towerPosX [i] = randumX;
				towerPosY [i] = randumZ;

				// Truncating [0,1.5] gives TowerMedal index 0 about two thirds of the time and
				// index 1 otherwise.
				int nType = (int)Random.Range (0, 1.5f);
				Vector3 pos = new Vector3( towerPosX[i], -0.5f, towerPosY[i] );

				// Placed at y -0.5 under MedalParent, then told to Rise(1).
				GameObject medal = Instantiate ( TowerMedal[nType]);
				medal.transform.parent = GetMedalParent();
				medal.transform.position = pos;
				medal.GetComponent<IMedalBase> ().Rise (1);
			}
		}
	}

	/// <summary>
	/// The tower count comes from Status.Level % 5: a remainder of 0 gives 0 or 1 towers, and
	/// otherwise 1 up to the remainder. For example, level 13 gives 3, and truncating Range(1, 3.9)
	/// yields 1, 2 or 3.
	/// </summary>
	void towerRandomMake( float time )
	{
		int lv = Status.Level % 5;

		if (lv == 0) {
			lv = (int)Random.Range (0f, 1.9f);
		} else {
			lv = (int)Random.Range (1f, lv + 0.9f);
		}
		towerMake (lv, time);
	}

	bool checkTowerMedal ( int x, int y, int num )
	{
		bool ret = false;

		for(int i = 0; i < num; i++ )
		{
			if (towerPosX [i] == x && towerPosY [i] == y) {
				ret = true;
				break;
			}
		}


		return ret;
	}

	// ------------

	private bool isLoadEnd = false;
	
	/// <summary>
	/// Prefab sources for createRequestItem. The arrays are indexed by SRequestDat.Index, except
	/// Statue, which is indexed by the monster's BaseType.
	/// </summary>
	public GameObject NormalMedal = null;
	public GameObject[] TowerMedal = null;
	public GameObject[] MedalBonus = null;
	public GameObject[] Item = null;
	public PrizeList[]	Prize = null;
	public GameObject[] Statue = null;
	public GameObject OrbPrefab = null;
}
