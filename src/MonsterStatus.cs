/*
 * Keeps the player's monster collection as a scene-persistent singleton: the list of owned
 * monsters, four party slots and a queue of pending acquisition requests. Static wrappers forward
 * to the single instance and return neutral defaults when none exists. Each frame, Update first
 * runs a one-time load that rebuilds the collection from the recovered profile or grants a starter
 * monster. Then reqGetExec takes at most one queued request, levels up or adds the monster, saves,
 * and opens a popup whose close callback reopens the queue. The party slots drive the
 * passive-skill levels and the weak-attack counters.
 */
using UnityEngine;
using System.Collections.Generic;

// モンスター親クラス
// staticで管理
public class MonsterStatus : MonoBehaviour {

	/// <summary>
	/// One monster entry, used for owned monsters, party slots and queued requests alike; a
	/// MonsterID below zero marks it as empty or not found.
	/// </summary>
	public struct SInfo {
		public CryptInt	MonsterID;		// ID
		public CryptInt	Level;			// レベル
		public CryptInt	Atk;			// 攻撃力
		public MonsterData	Data;		// モンスター固有
		public CryptInt		counter;		// 弱攻撃カウンター
		public TouchManager.Focus tfocus;	// 要求時のフォーカス状態

		/// <summary>
		/// The id and level arguments are not used: every CryptInt field starts at the negative of
		/// noinit, Data is null and the focus is GAME. A freshly built SInfo therefore always reads
		/// as unset to emptySlot, calcPassiveSkillLv and reqGetExec.
		/// </summary>
		public SInfo(int id, int level){

			int noinit = 158933;	// 未定義

			MonsterID = new CryptInt(-noinit);
			Level = new CryptInt(-noinit);
			Atk = new CryptInt(-noinit);
			counter = new CryptInt(-noinit);
			Data = null;
			this.tfocus = TouchManager.Focus.GAME;
		}

	};
	/// <summary>
	/// Set by the first Awake; most static wrappers check it and fall back to zero, -1, false, an
	/// empty list, a blank SInfo or null when it is null.
	/// </summary>
	public static MonsterStatus instance = null;
	public GameObject	prefMonsterAcquisition;
	public GameObject	prefMonsterComposition;
	private Transform	uiRoot;
	/// <summary>
	/// Pending acquisitions in arrival order; reqGetExec consumes them one at a time through
	/// getEntryMonster.
	/// </summary>
	private List<SInfo>	reqGetPool;			// 取得リクエストプール
	/// <summary>
	/// 0 means ready to process the next request; 1 means a popup is open, and the queue waits
	/// until that popup's close callback sets it back to 0.
	/// </summary>
	private int			reqgetstate;		// 取得リクエスト状態
	/// <summary>
	/// Entries are appended without a duplicate check, and lookups return the first entry whose
	/// MonsterID.cval matches.
	/// </summary>
	private List<SInfo>	monsterList;		// 取得済み全モンス情報
	private List<SInfo>	monsterDescriptionList;	//図鑑用モンスターリスト
	private List<int>	m_MonsterSkillList;			//選択中モンスターのスキルデータリスト
	private List<int>	m_MonsterAtkWeakDataList;
	private bool		isLoadEnd;
	private int			m_Slot;				// 編成中スロット
	private int			m_SelectMonster;		//図鑑でview表示するリストの位置指定変数
	
	// リクエストプレイヤーのモンスター編成情報
	private SInfo[] setMonster = {
		new SInfo(0,0),
		new SInfo(0,0),
		new SInfo(0,0),
		new SInfo(0,0),
	};
	/// <summary>
	/// Start sets it true, so the queue pauses only after SetReqExecFlag(false); while false, every
	/// queued request stays in place.
	/// </summary>
	private bool		getExecFlg;	// リクエスト実行が可能かのフラグ
	/// <summary>
	/// Focus in effect before the first acquisition popup, restored once the queue has emptied. It
	/// is not overwritten while the focus is already MONSTERGETBOX, so a chain of popups returns to
	/// the original screen.
	/// </summary>
	private TouchManager.Focus oldTouchFocus;

	//------------------------------------------------------------------------
	// モンスターレベルアップ要求	基本コマンドから直接叩く
	//------------------------------------------------------------------------
	public static void ReqMonster(CryptInt id,CryptInt level){

		// コンポーネント無かったら終了
		if(instance != null){
			// The monster is not added here; _reqMonster only queues it with the current touch
			// focus, and Update processes it on a later frame.
			instance._reqMonster(id,level);
		}
	}

    //------------------------------------------------------------------------
    // リクエスト実行許可
	// ガチャ演出終了後にONになってリクエストが実行される
    //------------------------------------------------------------------------
    public static void SetReqExecFlag(bool flg) {

		// コンポーネント無かったら終了
		if(instance != null){
			instance.getExecFlg = flg;
		    Debug.Log("MonsterStatus SetReqExecFlag -" + instance.getExecFlg);
		}
    }

	//------------------------------------------------------------------------
	// モンスターレベルアップ要求の追加
	//------------------------------------------------------------------------
	public static void AddReqMonster(SInfo info){

		// コンポーネント無かったら終了
		if(instance != null){
			// The caller's SInfo is queued as is, including its tfocus, which decides when
			// getEntryMonster will pick it.
			instance._addReqMonster(info);
		}
	}

	//------------------------------------------------------------------------
	// スロットのモンスター情報登録
	//------------------------------------------------------------------------
	public static void SetSlotMonster(
		int slot,
		SInfo info
	){

		// コンポーネント無かったら終了
		if(instance != null){
			// Besides storing the entry, this refreshes the slot's thumbnail from the monster's
			// ID.
			instance._setSlotMonster(slot,info);
		}
	}

	//------------------------------------------------------------------------
	// モンスターリスト登録
	// 図鑑にいれるモンスターはaddslot=false
	//------------------------------------------------------------------------
	public static void AddMonsterList(CryptInt id,CryptInt level,bool addslot){

		// コンポーネント無かったら終了
		if(instance != null){
			// With addslot true, the new monster also fills the first empty party slot, if any of
			// the four is free.
			instance._addMonsterList(id,level,addslot);
		}
	}

	//------------------------------------------------------------------------
	// スロットのモンスター情報取得
	//------------------------------------------------------------------------
	public static SInfo GetSlotMonster(int slot){

		// コンポーネント無かったら終了
		if(instance != null){
			// Because SInfo is a struct, the caller receives a copy; replacing its fields leaves
			// the stored slot unchanged.
			return instance.setMonster[slot];
		}
		SInfo nonedata = new SInfo(0,0);
		return nonedata;
	}

	//------------------------------------------------------------------------
	// スロットのモンスター情報取得
	//------------------------------------------------------------------------
	public static SInfo[] GetSlotMonster(){

		// コンポーネント無かったら終了
		if(instance != null){
			// Returns the slot array itself, so changes the caller makes to its elements, such as
			// the weak-attack counters, land in the party directly.
			return instance.setMonster;
		}
		return null;
	}
	

	//------------------------------------------------------------------------
	// モンスター編成用スロット登録
	//------------------------------------------------------------------------
	public static void SetSlotID(int slot){

		// コンポーネント無かったら終了
		if(instance != null){
			instance.m_Slot = slot;
		}
	}

	//------------------------------------------------------------------------
	// モンスター編成用スロット取得
	//------------------------------------------------------------------------
	public static int GetSlotID(){

		// コンポーネント無かったら終了
		if(instance != null){
			return instance.m_Slot;
		}
		return 0;		
	}

	//------------------------------------------------------------------------
	// スロットの空き位置取得
	//------------------------------------------------------------------------
	public static int EmptySlot(){

		// コンポーネント無かったら終了
		if(instance != null){
			// -1 when all four slots hold a monster.
			return instance.emptySlot();
		}
		return -1;
	}

	//------------------------------------------------------------------------
	// モンスター情報設定
	//------------------------------------------------------------------------
	public static void SetMonsterInfo(MonsterStatus.SInfo info){

		// コンポーネント無かったら終了
		if(instance != null){
			instance._setMonsterInfo(info);
		}
	}

	//------------------------------------------------------------------------
	// モンスター情報取得
	//------------------------------------------------------------------------
	public static MonsterStatus.SInfo GetMonsterInfo(CryptInt id){

		// コンポーネント無かったら終了
		if(instance != null){
			// An unknown ID yields a blank SInfo with a negative MonsterID and null Data.
			return instance._getMonsterInfo(id);
		}

		return new SInfo(0,0);
	}

	//------------------------------------------------------------------------
	// モンスターリスト取得
	//------------------------------------------------------------------------
	public static List<SInfo> GetMonsterList(){

		// コンポーネント無かったら終了
		if(instance != null){
			// The live list, not a copy, so sorting or edits by callers change the stored
			// collection.
			return instance.monsterList;
		}

		return new List<SInfo>();
	}

	//------------------------------------------------------------------------
	// 未取得のリクエストリストを返す
	//------------------------------------------------------------------------
	public static List<SInfo> GetReqPool(){

		// コンポーネント無かったら終了
		if(instance != null){
			// Also the live queue; an entry a caller removes from it is never processed.
			return instance.reqGetPool;
		}
		return new List<SInfo>();
	}
	
	//------------------------------------------------------------------------
	// モンスター図鑑リスト取得
	//------------------------------------------------------------------------
	public static List<SInfo> GetMonsterDescription(){

		// コンポーネント無かったら終了
		if(instance != null){
			// Null until SetMonsterDescription has been called, because Awake does not create this
			// list.
			return instance.monsterDescriptionList;
		}
		return new List<SInfo>();
	}

	public static void SetMonsterDescription(List<SInfo> monsterList){

		// コンポーネント無かったら終了
		if(instance != null){
			// Keeps a reference to the caller's list rather than copying it.
			instance.monsterDescriptionList = monsterList;
		}
	}

	//------------------------------------------------------------------------
	// モンスター図鑑リスト選択保存
	//------------------------------------------------------------------------
	public static void SetSelectMonsterList(int select_monster){

		// コンポーネント無かったら終了
		if(instance != null){
			instance.m_SelectMonster = select_monster;
		}
	}
	//------------------------------------------------------------------------
	// モンスター図鑑リスト選択取得
	//------------------------------------------------------------------------
	public static int GetSelectMonsterList(){
		// コンポーネント無かったら終了
		if(instance != null){
			return instance.m_SelectMonster;
		}
		return 0;
	}

	//------------------------------------------------------------------------
	// モンスター取得済みかどうか
	//------------------------------------------------------------------------
	public static bool IsGetMonster(CryptInt id){

		// コンポーネント無かったら終了
		if(instance != null){
			return instance._isGetMonster(id);
		}
		return false;

	}

	//------------------------------------------------------------------------
	// モンスターリストソート
	// とりあえずレア度で高い順に並び替える
	//------------------------------------------------------------------------
	public static void MonsterListSort(){
		
		// コンポーネント無かったら終了
		if(instance != null){
			// The order comes from monsterListSortDefault.
			instance._monsterListSort();
		}
	}
	
	//------------------------------------------------------------------------
	// モンスターのスキルデータ登録
	//------------------------------------------------------------------------
	public static void SetMonsterSkillData(MonsterStatus.SInfo info){

		// Collects the seven passive values in Passive1 to Passive7 order, so index 0 of the
		// stored list is Passive1; GetMonsterSkillData returns this list until the next call.
		List<int> skillList = new List<int>();
		skillList.Add(info.Data.Passive1);
		skillList.Add(info.Data.Passive2);
		skillList.Add(info.Data.Passive3);
		skillList.Add(info.Data.Passive4);
		skillList.Add(info.Data.Passive5);
		skillList.Add(info.Data.Passive6);
		skillList.Add(info.Data.Passive7);
		
		instance.m_MonsterSkillList = skillList;
	}
	
	//------------------------------------------------------------------------
	// モンスターのスキルデータ登録
	//------------------------------------------------------------------------
	public static void SetMonsterSkillData(MonsterData monster){

		// コンポーネント無かったら終了
		List<int> skillList = new List<int>();
		// Same order as the SInfo overload; the list is built before the instance check and
		// discarded if no instance exists.
		skillList.Add(monster.Passive1);
		skillList.Add(monster.Passive2);
		skillList.Add(monster.Passive3);
		skillList.Add(monster.Passive4);
		skillList.Add(monster.Passive5);
		skillList.Add(monster.Passive6);
		skillList.Add(monster.Passive7);
		if (instance != null){
			instance.m_MonsterSkillList = skillList;
		}
	}

	//------------------------------------------------------------------------
	// モンスターリストに登録されたスキルデータを共有する
	//------------------------------------------------------------------------
	public static List<int> GetMonsterSkillData(){

		// コンポーネント無かったら終了
		if (instance != null){
			// Null until one of the SetMonsterSkillData overloads has run on this instance.
			return instance.m_MonsterSkillList;
		}
		return new List<int>();
	}

	//------------------------------------------------------------------------
	// モンスター弱攻撃ゲージリセット
	//------------------------------------------------------------------------
	public static void ResetMonsterAtkWeakGauge(){
		
		// 演出の都合上ここではゼロクリアしない
	}

	//------------------------------------------------------------------------
	// モンスター弱攻撃ゲージ加算→基指定数に伴い発射セット
	//------------------------------------------------------------------------
	public static void SetMonsterAtkWeakGauge(){
		
		// モンスター毎に行う

		MonsterStatus.SInfo[] setMons = GetSlotMonster();
		// Called once per weak-attack event. Each filled slot's counter rises by one; when it
		// reaches the monster's WeakAtkGuage, a weak attack fires for that slot and the counter
		// restarts. With WeakAtkGuage 4, the attack fires on every fourth call. Slots with null
		// Data are skipped.
		for(int i = 0; i < setMons.Length; i++){

			if (setMons[i].Data != null) {
				setMons[i].counter.val++;
				if(setMons[i].counter.val >= setMons[i].Data.WeakAtkGuage){
					PlayerMonsterMng.WeakCall(setMons[i].MonsterID,i);
					setMons[i].counter.val = 0;
				}
			}
		}
	}

	//------------------------------------------------------------------------
	// モンスター弱攻撃ゲージ確認
	//------------------------------------------------------------------------
	public static int GetMonsterAtkWeakGaugeCount(int slot){
		
		// モンスター毎に行う
		MonsterStatus.SInfo setMons = GetSlotMonster(slot);
		// Reads the counter that SetMonsterAtkWeakGauge advances; an empty slot still reports its
		// initial negative value.
		return setMons.counter.val;	// とりあえずカウント返す
	}

	//------------------------------------------------------------------------
	// Gift発生確率(リトライ確率)加算値取得
	//------------------------------------------------------------------------
	public static int GiftUpLevel() {

		// コンポーネント無かったら終了
		if(instance != null){
			// Index 0 sums Passive1 over the party; the wrappers below map indexes 1 to 6 onto
			// Passive2 to Passive7.
			return instance.calcPassiveSkillLv(0);
		}

		return 0;

	}
	//------------------------------------------------------------------------
	// LightningUP発生確率
	//------------------------------------------------------------------------
	public static int LightningUpLevel() {

		// コンポーネント無かったら終了
		if(instance != null){
			return instance.calcPassiveSkillLv(1);
		}

		return 0;

	}
	//------------------------------------------------------------------------
	// Wall持続力取得
	//------------------------------------------------------------------------
	public static int WallLevel() {

		// コンポーネント無かったら終了
		if(instance != null){
			return instance.calcPassiveSkillLv(2);
		}

		return 0;

	}
	//------------------------------------------------------------------------
	// BonusUP取得
	//------------------------------------------------------------------------
	public static int BonusUpLevel() {

		// コンポーネント無かったら終了
		if(instance != null){
			return instance.calcPassiveSkillLv(3);
		}

		return 0;

	}
	//------------------------------------------------------------------------
	// ゼウス持続力アップ取得
	//------------------------------------------------------------------------
	public static int ZeusUpLevel() {

		// コンポーネント無かったら終了
		if(instance != null){
			return instance.calcPassiveSkillLv(4);
		}

		return 0;

	}
	//------------------------------------------------------------------------
	// パワーハンマー持続力アップ取得
	//------------------------------------------------------------------------
	public static int PowerHummerLevel() {

		// コンポーネント無かったら終了
		if(instance != null){
			return instance.calcPassiveSkillLv(5);
		}

		return 0;

	}
	//------------------------------------------------------------------------
	// CoinRecover回復力アップ取得
	//------------------------------------------------------------------------
	public static int CoinRecoverLevel() {

		// コンポーネント無かったら終了
		if(instance != null){
			return instance.calcPassiveSkillLv(6);
		}

		return 0;

	}

	void	Awake(){

		// シングルトン接続
		if( instance == null ) {
			
			// Only the first MonsterStatus survives: it persists across scene loads, and any later
			// copy destroys its own GameObject.
			instance = gameObject.GetComponent<MonsterStatus>();
			DontDestroyOnLoad (gameObject);
		
			reqGetPool = new List<SInfo>();
			monsterList = new List<SInfo>();
		
			// Both popups are instantiated under this canvas, so TopUI/Canvas has to exist when
			// Awake runs.
			uiRoot = GameObject.Find("TopUI/Canvas").transform;

		} else {
			Destroy (gameObject);
		}
	}

	void	Start(){
		getExecFlg = true;
	}

	void	Update(){
		// Loading runs before request processing in the same frame, so the restored collection is
		// in place before any queued monster is checked against it.
		load ();
		reqGetExec();
	}

	//------------------------------------------------------------------------
	// ロード処理
	//------------------------------------------------------------------------
	void	load(){

		// Runs once, on the first frame after the local file manager reports completion; isLoadEnd
		// blocks any repeat.
		if( !isLoadEnd && LocalFileMng.FileLoaded() ) {

			// When a local save exists, nothing is added here.
			if( !LocalFileMng.IsFileExists() ) {

				// With database recovery, each profile monster is re-added and auto-slotted in
				// list order, so only the first four end up in the party.
				if( BCProfile.DatabaseRecover ) {

					// ロードエラー時は入れ直し
					List<BCProfile.SMonster> listmonster = BCProfile.MonsterList;
					if( listmonster.Count > 0 ){
					
						for( int i = 0; i < listmonster.Count; i++ ){
							_addMonsterList(listmonster[i].MonsterID,listmonster[i].Level,true);
						}
					} else {
						// Starter grant: monster 1 at level 1 is added without auto-slotting, then
						// placed in slot 0 explicitly and reported to Fdb.
						_addMonsterList(new CryptInt(1),new CryptInt(1),false);
						_setSlotMonster(0,_getMonsterInfo(new CryptInt(1)));
						Fdb.UpdateMonster( 1, 1 );
					}

				}else{
					// Same starter grant when there is no local file and no recovery.
					_addMonsterList(new CryptInt(1),new CryptInt(1),false);
					_setSlotMonster(0,_getMonsterInfo(new CryptInt(1)));
					Fdb.UpdateMonster( 1, 1 );
				}
			}
			isLoadEnd = true;
		}

	}

	//------------------------------------------------------------------------
	// とりあえずいろいろ登録しとく
	//------------------------------------------------------------------------
	void presenDummy(){

		_addMonsterList(new CryptInt(1),new CryptInt(1),false);
		_addMonsterList(new CryptInt(10),new CryptInt(1),false);
		_addMonsterList(new CryptInt(65),new CryptInt(7),false);
		_addMonsterList(new CryptInt(70),new CryptInt(1),false);
		_addMonsterList(new CryptInt(100),new CryptInt(1),false);
		_addMonsterList(new CryptInt(150),new CryptInt(1),false);
		_addMonsterList(new CryptInt(220),new CryptInt(35),false);
		_addMonsterList(new CryptInt(211),new CryptInt(23),false);
		_addMonsterList(new CryptInt(136),new CryptInt(10),false);
		_addMonsterList(new CryptInt(197),new CryptInt(2),false);
		_addMonsterList(new CryptInt(201),new CryptInt(11),false);
		_addMonsterList(new CryptInt(212),new CryptInt(1),false);
		_addMonsterList(new CryptInt(7),new CryptInt(3),false);
		_addMonsterList(new CryptInt(41),new CryptInt(30),false);
		_addMonsterList(new CryptInt(187),new CryptInt(1),false);

		_monsterListSort();

		_setSlotMonster(0,_getMonsterInfo(new CryptInt(1)));
		_setSlotMonster(1,_getMonsterInfo(new CryptInt(65)));
		_setSlotMonster(2,_getMonsterInfo(new CryptInt(100)));
		_setSlotMonster(3,_getMonsterInfo(new CryptInt(212)));
	}


	//------------------------------------------------------------------------
	// モンスターレベルアップ要求
	//------------------------------------------------------------------------
	void _reqMonster(CryptInt id,CryptInt level){

		// The constructor arguments are ignored; the blank entry is then filled with the requested
		// ID and level.
		SInfo info = new SInfo(1,3);

		info.MonsterID = id;
		info.Level = level;
		// The focus at request time lets getEntryMonster hold this request until the player is
		// back on that screen or on the game screen.
		info.tfocus = TouchManager.GetFocus();

		reqGetPool.Add(info);

	}

	//------------------------------------------------------------------------
	// モンスターレベルアップ要求の追加
	//------------------------------------------------------------------------
	void _addReqMonster(SInfo info){

		reqGetPool.Add(info);
	}

	//------------------------------------------------------------------------
	// スロットのモンスター情報登録
	//------------------------------------------------------------------------
	void _setSlotMonster(
		int slot,
		SInfo info
	){
		// slot is used directly as an index into the four-entry array.
		setMonster[slot] = info;
		GameUI.SetMonsterThumnail(slot,info.MonsterID.val);
	}
	
	//------------------------------------------------------------------------
	// モンスターリスト登録
	// 図鑑にいれるモンスターはaddslot=false
	//------------------------------------------------------------------------
	void _addMonsterList(CryptInt id,CryptInt level,bool addslot){
		SInfo data = new SInfo(0,0);
		data.MonsterID = id;
		data.Level = level;
		data.Data = MonsterTbl.Instance.GetData(id.val);
		// The counter starts at 0 instead of the negative unset value, so the weak-attack gauge
		// counts up from here.
		data.counter.val = 0;

		// レベルによってステータスも変わる
		MonsterBaseState state = MonsterTbl.Instance.GetBaseStateData(id.val,level.val);
		// Atk is the base-state table value for this ID and level, truncated to int; levelup
		// recomputes it the same way.
		data.Atk.val = (int)state.AtkBase;

		monsterList.Add(data);

		// ゲーム中にあらわれるモンスター追加の場合はモンスタースロットにも追加
		if(addslot){
			// SetSlotMonster goes through the static instance, which is this object after Awake;
			// when the party is full, the monster stays only in the list.
			int slot = emptySlot();
			if(slot >= 0){
				SetSlotMonster(slot,data);
			}

		}
	}

	//------------------------------------------------------------------------
	// モンスター情報設定
	//------------------------------------------------------------------------
	void _setMonsterInfo(MonsterStatus.SInfo info){
		
		// リストからモンスターを抜き出し、データを差し替える
		for(int i = 0; i < monsterList.Count; i++){
			SInfo monster = monsterList[i];
			// Replaces the first entry with the same MonsterID; if none matches, the list is
			// unchanged and the info is dropped.
			if(monster.MonsterID.cval == info.MonsterID.cval){
				monsterList[i] = info;
				break;
			}
		}

	}

	//------------------------------------------------------------------------
	// モンスター情報取得
	//------------------------------------------------------------------------
	SInfo _getMonsterInfo(CryptInt id){
		// Starts as a blank entry, so a miss returns a negative MonsterID and null Data.
		SInfo data = new SInfo(0,0);

		for(int i = 0; i < monsterList.Count; i++){
			SInfo monster = monsterList[i];
			if(monster.MonsterID.cval == id.cval){
				data = monsterList[i];
				break;
			}
		}

		return data;
	}

	//------------------------------------------------------------------------
	// モンスター取得済みかどうか
	//------------------------------------------------------------------------
	bool _isGetMonster(CryptInt id){
		bool ret = false;
		for(int i = 0; i < monsterList.Count; i++){
			SInfo monster = monsterList[i];
			if(monster.MonsterID.cval == id.cval){
			 	ret = true;
				break;
			}
		}
		return ret;
	}

	//------------------------------------------------------------------------
	// モンスターリストソート
	// とりあえずレア度で高い順に並び替える
	//------------------------------------------------------------------------
	void _monsterListSort(){
		// デフォルトソート
		monsterList.Sort(monsterListSortDefault);
	}

	//------------------------------------------------------------------------
	// デフォルトソート
	// とりあえずレア度で高い順
	//------------------------------------------------------------------------
	public static int monsterListSortDefault(SInfo x, SInfo y)
	{
		int val = 0;
		// Orders by Rarity descending, then Atk descending, then Data.ID descending, and returns 0
		// only when all three match. For example, rarity 5 sorts before rarity 3, and two rarity-3
		// monsters with Atk 40 and 25 come out 40 first. Both entries need non-null Data.
		if(x.Data.Rarity > y.Data.Rarity)
		{
			return -1;
		}
		else if(x.Data.Rarity < y.Data.Rarity)
		{
			return 1;
		}
		else if(x.Atk.val > y.Atk.val)
		{
			return -1;
		}
		else if(x.Atk.val < y.Atk.val)
		{
			return 1;
		}
		else if(x.Data.ID > y.Data.ID)
		{
			return -1;
		}
		else if(x.Data.ID < y.Data.ID)
		{
			return 1;
		}
		return val;
	}

	//------------------------------------------------------------------------
	// スロットの空き位置を求める
	//------------------------------------------------------------------------
	int emptySlot(){

		int empty = -1;	// 見つからなかったのを意味するマイナス値
		for(int i = 0; i < setMonster.Length; i++){
			// A negative MonsterID marks an unset slot, as left by the SInfo constructor.
			if(setMonster[i].MonsterID.val < 0){
				empty = i;
				break;
			}
		}
		return empty;
	}


	//------------------------------------------------------------------------
	// パッシブスキルレベル計算
	//------------------------------------------------------------------------
	int calcPassiveSkillLv(int skillindex){

		// Sums the chosen passive value over the filled slots and caps the total at 7. Example for
		// index 0 with three slotted monsters whose Passive1 values are 3, 4 and 2: the sum is 9,
		// returned as 7. Indexes outside 0 to 6 give 0.
		int uplevel = 0;

		for(int i = 0; i < setMonster.Length; i++){

			// Skipping empty slots also avoids reading their null Data.
			if(setMonster[i].MonsterID.val < 0){
				continue;
			}
			switch(skillindex){
			case 0:
				uplevel += setMonster[i].Data.Passive1;
				break;

			case 1:
				uplevel += setMonster[i].Data.Passive2;
				break;

			case 2:
				uplevel += setMonster[i].Data.Passive3;
				break;

			case 3:
				uplevel += setMonster[i].Data.Passive4;
				break;

			case 4:
				uplevel += setMonster[i].Data.Passive5;
				break;

			case 5:
				uplevel += setMonster[i].Data.Passive6;
				break;

			case 6:
				uplevel += setMonster[i].Data.Passive7;
				break;

			default:
				break;

			}
		}

		// インデックスレベルは最大7
		if(uplevel > 7){
			uplevel = 7;
		}
		return uplevel;
	}

	//------------------------------------------------------------------------
	// モンスターレベルアップ
	//------------------------------------------------------------------------
	bool levelup(CryptInt id){

		// Works on a copy from _getMonsterInfo and writes it back with _setMonsterInfo; a monster
		// already at Data.MaxLV is left unchanged and false is returned. Example: level 4 with
		// MaxLV 5 becomes 5 and returns true; the next call returns false.
		bool lvup = false;
		SInfo info = _getMonsterInfo(id);
		if(info.Level.val < info.Data.MaxLV){
			info.Level.val++;
			MonsterBaseState state = MonsterTbl.Instance.GetBaseStateData(info.MonsterID.val,info.Level.val);
			info.Atk.val = (int)state.AtkBase;
			_setMonsterInfo(info);

			lvup = true;
		}

		return lvup;
	}

	//------------------------------------------------------------------------
	// 取得リクエスト処理
	//------------------------------------------------------------------------
	void reqGetExec(){

		// With nothing queued, the state is left as it is.
		if(reqGetPool.Count <= 0){
			return;
		}

		// State 0 handles at most one request per frame; state 1 does nothing until a popup's
		// close callback resets it to 0.
		switch(reqgetstate){
			case 0:
				// メッセージボックス表示中
				if(TouchManager.GetFocus() == TouchManager.Focus.MESSAGEBOX){
					break;
				}

				// リクエスト実行不可
				if(!getExecFlg){
					break;
				}

				// Removes and returns the next eligible request; when none matches the current
				// focus, a negative ID comes back and this frame ends.
				SInfo info = getEntryMonster();
				if(info.MonsterID.val < 0){
					break;
				}

				// Remembers the screen to return to only on the first popup of a chain.
				if(TouchManager.GetFocus() != TouchManager.Focus.MONSTERGETBOX){
					oldTouchFocus = TouchManager.GetFocus();
				}

				// For an owned monster, the composition popup opens, and the monster gains a level
				// if it is below its maximum.
				if(IsGetMonster(info.MonsterID)){

					// 取得済み

					MonsterCompositionController comp = Util.InstantiateChild(uiRoot,prefMonsterComposition).GetComponent<MonsterCompositionController>();

					// レベルアップも
					if(levelup(info.MonsterID)){
						// Saved only when a level was actually gained; the new level is read back
						// from the list for Fdb.
						LocalFileMng.ReqMonsterDataSave();//レベルアップしたデータを書き込む

						SInfo levelinfo= _getMonsterInfo(info.MonsterID);
						Fdb.UpdateMonster( levelinfo.MonsterID.val, levelinfo.Level.val );

						// The level-up branch passes false to Init and the plain-duplicate branch
						// passes true. When the popup closes with the queue empty, the remembered
						// focus is restored; either way, the state returns to 0 so the next
						// request can run.
						comp.Init(info.MonsterID.val,false,() =>{

							if(reqGetPool.Count <= 0){
								TouchManager.ChangeFocus(oldTouchFocus);
							}
							reqgetstate = 0;
						});
						// Blocks further requests until the callback above resets the state.
						reqgetstate++;
					} else {

						// ただの重複
						comp.Init(info.MonsterID.val,true,() =>{

							if(reqGetPool.Count <= 0){
								TouchManager.ChangeFocus(oldTouchFocus);
							}
							reqgetstate = 0;
						});
						reqgetstate++;
					}
				
					// 取得済みジングル
					SoundManager.PlaySE("JINGLE_MONSTER_LVUP", false);
					SoundManager.Mutetimeset();
				}
				else {

					// 未取得

					AddMonsterList(info.MonsterID,new CryptInt(1),true);
					MonsterListSort();
					LocalFileMng.ReqMonsterDataSave();
					Fdb.UpdateMonster( info.MonsterID.val, 1 );

					// When isNewWindow declines a popup, the state stays 0, so the next request
					// can be taken on the following frame, and the focus is restored at once if
					// the queue is empty.
					if(isNewWindow(info)){
						MonsterAcquisitionController acqcon = Util.InstantiateChild(uiRoot,prefMonsterAcquisition).GetComponent<MonsterAcquisitionController>();
						acqcon.Init(info.MonsterID.val,() =>{

							if(reqGetPool.Count <= 0){
								TouchManager.ChangeFocus(oldTouchFocus);
							}
							reqgetstate = 0;
						});
						reqgetstate++;
					} else {
						if(reqGetPool.Count <= 0){
							TouchManager.ChangeFocus(oldTouchFocus);
						}
					}
					// 新規取得ジングル
					SoundManager.PlaySE("JINGLE_MONSTER_GET", false);
					SoundManager.Mutetimeset();
				}

				break;
			case 1:
				break;
		}
	}
	//------------------------------------------------------------------------
	// リクエスト中の状態から最も早いものを取得
	//------------------------------------------------------------------------
	SInfo getEntryMonster(){
	
		// Blank result with a negative ID, returned when nothing is eligible.
		SInfo ret = new SInfo(0,0);
		
		for(int i = 0; i < reqGetPool.Count; i++){
			// On the game screen, the oldest request is taken wherever it was made. Elsewhere only
			// the oldest request made under the current focus is taken, so requests from other
			// screens stay queued.
			if(TouchManager.GetFocus() == TouchManager.Focus.GAME){
				ret = reqGetPool[i];
				reqGetPool.RemoveAt(i);
				break;
			} else {
				if(reqGetPool[i].tfocus == TouchManager.GetFocus()){
					ret = reqGetPool[i];
					reqGetPool.RemoveAt(i);
					break;
				}
			}
		}
		return ret;
	}

	bool isNewWindow(SInfo info){
		// Decides whether a new monster gets the acquisition popup: always on the game screen;
		// never, away from it, for requests made under GACHA or GACHALIST focus; and yes for any
		// other request focus.
		if(TouchManager.GetFocus() == TouchManager.Focus.GAME){
			return true;
		}
		else if(info.tfocus == TouchManager.Focus.GACHA){
			return false;
		}
		else if(info.tfocus == TouchManager.Focus.GACHALIST){
			return false;
		}

		return true;
	}

}
