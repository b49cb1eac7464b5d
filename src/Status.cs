/*
 * Tracks the player's level, experience and orb count as a scene-persistent singleton, with static
 * accessors that fall back to zero or empty values when no instance exists. Experience is not
 * applied at once: addExp raises a target value, or holds it in a pool while the pool flag is set.
 * Each frame, countExp moves the displayed amount toward that target and levels up whenever it
 * reaches the current threshold. Each level-up queues a bonus, and levelUpBonus triggers at most
 * one queued bonus per second of game time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ステータスコントローラー
public class Status : MonoBehaviour {
	public static Status instance = null;	// ステータスクラス実態
	
	//------------------------------------------------------------------------
	// 各パラメータ。
	//------------------------------------------------------------------------
	private CryptInt		level;					// プレイヤーの「レベル」
	/// <summary>
	/// Cap applied in levelUp.
	/// </summary>
	private ConstCryptInt	levelMax;				// プレイヤーの「最大レベル」
	private CryptInt		lvexp;					// プレイヤーの「経験値」
	private CryptInt		orbnum;					// プレイヤーのオーブ取得数(ゼウススキル入手用)
	/// <summary>
	/// Displayed experience within the current level, advanced by lvexp_vec each frame; lvexp holds
	/// its floored value.
	/// </summary>
	private float			lvexp_now;				// カウント演出用保持変数
	/// <summary>
	/// Target experience the count is heading for, including any amount beyond the current level's
	/// threshold.
	/// </summary>
	private float			lvexp_next;				// 次パラメータ保持変数
	/// <summary>
	/// Stopping point of the current count: lvexp_next, or the level threshold if the target lies
	/// beyond it.
	/// </summary>
	private float			lvexp_cntmax;			// １回の演出がどこまでいくかの値
	/// <summary>
	/// 0 means no count is running.
	/// </summary>
	private float			lvexp_vec;				// 演出１回の加算値
	/// <summary>
	/// Threshold for the current level: 30 times the level when derived from the level, plus 30 per
	/// level-up, capped at 20000.
	/// </summary>
	private CryptInt		lvexp_nextlevel;		// 次レベルに必要な経験値保持
	private CryptInt		lvexp_pool;				// 一時保管用の経験値
	/// <summary>
	/// Nonzero makes addExp hold incoming experience in lvexp_pool until releaseExpPool.
	/// </summary>
	private int				lvexp_poolflg;			// 一時保管用の経験値フラグ
	private bool			isLoadEnd;				// ロード完了フラグ
	/// <summary>
	/// Levels waiting for their bonus, handled first in, first out.
	/// </summary>
	private Queue<int>		levelBonusPool;			// レベル報酬プール
	private float			levelBonusWaitCnt;		// レベル報酬の次の出力までの時間
	/// <summary>
	/// Seconds of game time between two bonuses.
	/// </summary>
	private float			levelBonusWaitTim = 1.0f;	// レベル報酬の次の出力までの時間
	//------------------------------------------------------------------------
	// 参照系アクセサ
	//------------------------------------------------------------------------
	public  static int Level{
		get{
			if(instance != null){
				return instance.level.val;
			}
			return 0;
		}
	}
	public  static CryptInt CryptLevel{
		get{if(instance != null){
				return instance.level;
			}
			return new CryptInt(0);
		}
		set{if(instance != null){
				instance.level = value;
			}
		}
	}
	public static int LevelExp{
		get{
			if(instance != null){
				return instance.lvexp.val;
			}
			return 0;
		}
	}
	public static CryptInt CryptLevelExp{
		get{if(instance != null){
				return instance.lvexp;
			}
			return new CryptInt(0);
		}
		set{
			if(instance != null){
				instance.lvexp = value;
			}
		}
	}
	public static CryptInt CryptOrbNum{
		get{
			if(instance != null){
				return instance.orbnum;
			}
			return new CryptInt(0);
		}
		set{
			if(instance != null){
				instance.orbnum = value;
			}
		}
	}
	public static int LevelExpPool{
		get{
			if(instance != null){
				return instance.lvexp_pool.val;
			}
			return 0;
		}
	}
	
	public static CryptInt CryptLevelExpPool{
		get{if(instance != null){
				return instance.lvexp_pool;
			}
			return new CryptInt(0);
		}
		set{if(instance != null){
				instance.lvexp_pool = value;
			}
		}
	}
	public static int LevelExpPoolFlg{
		get{
			if(instance != null){
				return instance.lvexp_poolflg;
			}
			return 0;
		}
		set{
			if(instance != null){
				instance.lvexp_poolflg = value;
			}
		}
	}

	public static Queue<int> LevelBonusPool{
		get{if(instance != null){
				return instance.levelBonusPool;
			}
			return new Queue<int>();
		}
		set{if(instance != null){
				instance.levelBonusPool = value;
			}
		}
	}

	//------------------------------------------------------------------------
	// Status加算コマンド
	// 標準処理からのみ通る
	//------------------------------------------------------------------------
	public static void AddExp(CryptInt exp){
		if(instance != null){
			instance.addExp(exp);
		}
	}
	//------------------------------------------------------------------------
	// LevelExpPoolの解放
	//------------------------------------------------------------------------
	public static void ReleaseExpPool(){
		if(instance != null){
			instance.releaseExpPool();
		}
	}
	//------------------------------------------------------------------------
	// LevelBonusの決定
	//------------------------------------------------------------------------
	public static int GetLevelBonus(int lv){
		if(instance != null){
			return instance.getLevelBonus(lv);
		}
		return 0;
	}
	//------------------------------------------------------------------------
	// 経験値の正規化
	//------------------------------------------------------------------------
	public static float NormalizeExp(){
		if(instance != null){
			return instance.normalizeExp();
		}
		return 0;
	}
	
	public static void OrbCount() {
		if (instance != null) {
			instance.orbnum.val++;
		}
	}

	public static void OrbClr(){
		if(instance != null){
			instance.orbnum.val = 0;
		}
	}
	
	public static bool IsSuperJackpot() {
		if(instance != null){
			// Three or more collected orbs count as a super jackpot; OrbClr resets the count.
			if(instance.orbnum.val >= 3){
				return true;
			}
		}
		return false;
	}
	
	// Use this for initialization
	void Awake () {
		// シングルトン接続
		if( instance == null ) {
			
			instance = gameObject.GetComponent<Status>();
			DontDestroyOnLoad (gameObject);
			
			levelBonusPool = new Queue<int>();
			
			// 各パラメータ値
			lvexp_nextlevel		= new CryptInt(30);
			// Level 1 with a threshold of 30; Start recomputes the threshold from the level.
			level				= new CryptInt(1);
			levelMax			= new ConstCryptInt(99999999);
			lvexp				= new CryptInt(0);
			lvexp_pool			= new CryptInt(0);
			orbnum = new CryptInt(0);

		} else {
			Destroy (gameObject);
		}


	}

	void	Start(){
		
		// The count starts at rest on the stored experience, so nothing animates until addExp.
		lvexp_now		= lvexp.val;
		lvexp_cntmax	= lvexp_now;
		lvexp_next		= lvexp_now ;
		// Example: level 5 gives 150; from level 667 on, the product reaches 20000 and is capped.
		lvexp_nextlevel.val = 30 * level.val;
		if( lvexp_nextlevel.val >= 20000 ) {
			lvexp_nextlevel.val = 20000;
		}
	}
	//------------------------------------------------------------------------
	// 毎フレーム処理
	//------------------------------------------------------------------------
	void Update(){
		// Order matters: load can raise the level before setUI draws it, and level-ups from
		// countExp queue bonuses that levelUpBonus can fire in the same frame.
		load();
		setUI();
		countExp();
		levelUpBonus();
	}
	
	//------------------------------------------------------------------------
	// ロード処理
	//------------------------------------------------------------------------
	void load(){

		if( !isLoadEnd && LocalFileMng.FileLoaded() ) {

			if( BCProfile.DatabaseRecover ) {
				// A recovered profile level only replaces a lower local level; experience is left
				// untouched.
				if( level.val < BCProfile.PlayerLevel.val ) {
					level.val = BCProfile.PlayerLevel.val;
					lvexp_nextlevel.val = 30 * level.val;
					if( lvexp_nextlevel.val >= 20000 ) {
						lvexp_nextlevel.val = 20000;
					}
				}
			}
			isLoadEnd = true;
		}
	}

	//------------------------------------------------------------------------
	// UI更新の試し
	//------------------------------------------------------------------------
	void	setUI(){
		
		// Status UI
		GameUI.SetLv(level.val);
		GameUI.SetExpGauge(normalizeExp());
		GameUI.SetOrb(orbnum.val);
	}

	//------------------------------------------------------------------------
	// 加算演出(フラグ値)と一時プールへの加算
	//------------------------------------------------------------------------	
	void	addExp(CryptInt exp){
		// With the pool flag clear, the amount extends the target and the per-frame step is
		// recomputed; otherwise it waits in the pool.
		if(lvexp_poolflg == 0){
			lvexp_next		+= exp.val;
			calcExpVec();
		} else {
			lvexp_pool.val += exp.val;
		}
	}
	//------------------------------------------------------------------------
	// 経験値加算演出演算
	//------------------------------------------------------------------------
	void	calcExpVec(){
	
		// This limits the count to the current threshold so the level-up happens at the boundary.
		// Example: now 10, target 50 and threshold 30 give a stop at 30, 20 to count and a step of
		// 1.0, so 20 frames.
		float no_count_exp = lvexp_next - lvexp_now;
		lvexp_cntmax = lvexp_next;
		
		// この演出で加算するのは次レベルに必要な経験値まで
		if(lvexp_cntmax > lvexp_nextlevel.val){
			
			// 差し戻し
			lvexp_cntmax = lvexp_nextlevel.val;
			no_count_exp = lvexp_cntmax - lvexp_now;
		}
		
		lvexp_vec = no_count_exp / 20;	// 20は適当
		
		// 加算値がちいさすぎだと0になるので最低保証値を設定
		if(lvexp_vec <= 0.05f){
			// A floor of 0.05 per frame keeps tiny remainders from stalling the count.
			lvexp_vec = 0.05f;
		}
		
	}
	//------------------------------------------------------------------------
	// 経験値加算演出
	//------------------------------------------------------------------------
	void countExp(){
		
		// 演出がなければスルー
		if(lvexp_vec <= 0){
			return;
		}
		
		lvexp_now += lvexp_vec;
		
		if(lvexp_now >= lvexp_cntmax){
			// Clamping at the stopping point discards any overshoot from the step size.
			lvexp_now = lvexp_cntmax;
			// 次のレベルに必要な経験値
			if(lvexp_now >= lvexp_nextlevel.val){
				
				// オーバーした経験値を次の必要値に
				lvexp_next -= lvexp_nextlevel.val;
				// The target keeps the excess. Continuing the example: target 50 minus threshold
				// 30 leaves 20, the count restarts at 0, and after levelUp raises the threshold to
				// 60, a new step is computed for those 20.
				lvexp_now = 0;		// 経験値は引き継がずりセット
				lvexp_vec = 0;		// ベクトル値は次の演出計算で決定するのでリセット
				
				levelUp();
				
				// 残り経験値が有れば次の演出
				if(lvexp_next > 0){
					calcExpVec();
				} else {
					lvexp_next = 0;
				}
				
			} else {
				// Stopped short of the threshold: the target snaps to the displayed value and the
				// count ends.
				lvexp_next =  lvexp_now;
				lvexp_vec = 0;
			}
		}
		// Stored experience follows the count, floored to whole points.
		lvexp.val = Mathf.FloorToInt(lvexp_now);	// 経験値の耳補正用
	}

	//------------------------------------------------------------------------
	// 経験値プール解放
	//------------------------------------------------------------------------
	void	releaseExpPool(){
		
		// フラグはOFFに
		lvexp_poolflg = 0;
		
		// 加算行為
		addExp(lvexp_pool);
		
		// プールはクリア
		lvexp_pool.val = 0;
	}

	//------------------------------------------------------------------------
	// レベルアップ演出
	//------------------------------------------------------------------------
	void	levelUp(){
		CoinEffect.Instance().Init(0);
		// レベルを上げる

		level.val++;

		// 最大レベルを超えない
		if(level.val > levelMax.val){
			// At the cap the level is held and no bonus is queued; below it, each new level is
			// queued once.
			level.val = levelMax.val;
		}else{

			// それ以外はレベル通知
			levelBonusPool.Enqueue(level.val);
		}
		 
		Fdb.PlayerLevel( level.val );
		Analytics.LevelUp( level.val );

		// 次のレベルに必要な経験値セット
		lvexp_nextlevel.val += 30;
		// The threshold grows by 30 per level, up to 20000.
		if( lvexp_nextlevel.val >= 20000 ) {
			lvexp_nextlevel.val = 20000;
		}

		SoundManager.PlaySE("LEVEL_UP", false);
	}

	//------------------------------------------------------------------------
	// レベルアップ処理
	// レベルアップステートによって解析
	//------------------------------------------------------------------------
	void	levelUpBonus(){

		levelBonusWaitCnt -= TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
		// レベルボーナスが発生してなおかつwaitCntが０になったら
		if( levelBonusWaitCnt <= 0 && levelBonusPool.Count > 0 ){
			// The wait counter keeps falling while the queue is empty, so the first bonus after a
			// pause fires at once and later ones follow one wait apart.
			int lv = levelBonusPool.Dequeue();
			int bonus = getLevelBonus(lv);
			callLevelBonus(bonus);
			levelBonusWaitCnt = levelBonusWaitTim;

		}
		
	}
	//------------------------------------------------------------------------
	// 何かしらのボーナスがここに入る
	// レベルごとに5種類のボーナスのどれかが発生
	//------------------------------------------------------------------------
	int getLevelBonus(int lv){
		int bonus = 0;
		// Level modulo 5 picks the bonus: level 7 gives 2, which starts the gift in
		// callLevelBonus, and level 10 gives 0, which adds 3 recover coins.
		bonus = lv % 5;
		return bonus;
	}
	
	
	//------------------------------------------------------------------------
	// レベルアップボーナスを識別
	//------------------------------------------------------------------------
	void callLevelBonus(int bonus){
		switch(bonus){
			case 0:
				MedalMng.AddRecoverCoin(new CryptInt(3));
				break;
				
			case 1:
				GimmickMng.GameSweep();
				break;
				
			case 2:
				GimmickMng.GiftStart();
				break;
				
			case 3:
				GimmickMng.WallStart();
				break;
				
			case 4:
				GimmickMng.RapidFireStart();
				break;
				
			default:
				break;
		}
		
	}
	
	//------------------------------------------------------------------------
	// 経験値の正規化
	//------------------------------------------------------------------------
	float normalizeExp(){
		float normal = 0;
		if( lvexp_nextlevel.val > 0 ) {
			// Fraction of the threshold shown on the gauge, for example 45 of 150 gives 0.3; it
			// uses the displayed value, not the target.
			normal = lvexp_now / lvexp_nextlevel.val;
		}
		return normal;
	}
}
