/*
 * A scene singleton that owns the gimmicks found among its children (wall, rapid fire, prize gift,
 * grace, sword, coin multiplier and maelstrom) and exposes them through static wrappers. Awake
 * registers the first instance and caches each child component; any later copy destroys itself.
 * Each wrapper checks the instance first and returns a neutral default when there is none, such as
 * false, zero time or a coin value of 1. Update also drives two sweep effects. Game sweeps are
 * requested into a queue and played one at a time during battle, while a fever sweep plays at
 * once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
//----------------------------------------------------
// MonoBehaviourを継承すると同時にシングルトンにする
//----------------------------------------------------
public class GimmickMng : MonoBehaviour
{
    //----------------------------------------------------
    // クラス定数(他参照用)
    //----------------------------------------------------
    // 唯一のインスタンス
    public static GimmickMng instance = null;

    //----------------------------------------------------
    // インスペクタ用
    //----------------------------------------------------
    public GameObject  sweep;

    //----------------------------------------------------
    // クラス内変数を定義
    //----------------------------------------------------
    private Wall             WallObj         = null;
    private RapidFire        RapidObj        = null;
    private PrizeGift        PrizeGiftObj    = null;
    private DevineGrace      DevineGraceObj  = null;
    private SwordofZeus      SowrdofZeusObj  = null;
    /// <summary>
    /// SweepObj holds the fever sweep and GameSweepObj holds the current queued game sweep. Each
    /// one is destroyed and set back to null once its Sweep reports IsEnd.
    /// </summary>
    private Sweep            SweepObj        = null;
    private Sweep            GameSweepObj    = null;
    private CoinTwice        CoinTwiceObj    = null;
    private MaelStrom        MaelStromObj    = null;
    /// <summary>
    /// Each entry is one pending game sweep request. The value enqueued is always 1, and this class
    /// reads only the count.
    /// </summary>
    private Queue<int>       reqSweepQueue   = null;

    //----------------------------------------------------
    // 初回flgのあるオブジェクト操作
    //----------------------------------------------------
    public static void WallStart()
    {
        // The wrappers test only for the manager instance, so each one assumes Awake found the
        // matching child component.
        if( instance != null )
        { instance.WallObj.SetWall(); }
    }
    public static bool IsWall()
    {
        if( instance != null )
        { return instance.WallObj.IsWall(); }
        return false;
    }
    public static float GetWallTime()
    {
        if( instance != null )
        { return instance.WallObj.GetWallTime(); }
        return 0.0f;
    }
	/// <summary>
	/// Wall.newWallTime returns the pending new time and then resets it to 0, so two calls in a row
	/// give the time once and then 0.
	/// </summary>
	public static float newWallTime(){
		if(instance!=null)
		{return instance.WallObj.newWallTime();}
		return 0.0f;
	}
    public static void SetWallTime( float time )
    {
        if( instance != null )
        { instance.WallObj.SetWallTime( time ); }
    }

    public static void RapidFireStart()
    {
        if( instance != null )
        { instance.RapidObj.GoFire(); }
    }
    public static bool IsRapidFire()
    {
        if( instance != null )
        { return instance.RapidObj.IsRapid(); }
        return false;
    }
    public static float GetRapidFireTime()
    {
        if( instance != null )
        { return instance.RapidObj.GetTime(); }
        return 0.0f;
    }
    /// <summary>
    /// Works like newWallTime: the latest rapid-fire duration is handed out once, and later calls
    /// return 0.
    /// </summary>
    public static float newfireTime()
	{
		if(instance!=null)
		{return instance.RapidObj.newfireTime();}
		return 0.0f;
	}
    public static void SetRapidFireTime( float time )
    {
        if( instance != null )
        { instance.RapidObj.SetTime( time ); }
    }

    public static void GiftStart()
    {
        if( instance != null )
        { instance.PrizeGiftObj.MakePrizeGift(); }
    }

    public static void DevineGraceStart()
    {
        if( instance != null )
        { instance.DevineGraceObj.Req(); }
    }

    public static void SwordEnable()
    {
        if( instance != null )
        { instance.SowrdofZeusObj.SetEnable(); }
    }
    public static bool IsSwordEnable()
    {
        if( instance != null )
        { return instance.SowrdofZeusObj.IsEnable(); }
        return false;
    }
    public static float GetSwordZeusTime()
    {
        if( instance != null )
        { return instance.SowrdofZeusObj.GetTime(); }
        return 0.0f;
    }
    /// <summary>
    /// Works like newWallTime: the latest sword duration is handed out once, and later calls return
    /// 0.
    /// </summary>
    public static float newatkTime(){
		if(instance!=null){return instance.SowrdofZeusObj.newatkTime();}
		return 0.0f;
	}
    public static void SetSwordZeusTime( float time )
    {
        if( instance != null )
        { instance.SowrdofZeusObj.SetTime( time ); }
    }
    public static void CoinTwiceUp( int up ){
        if( instance != null ){ instance.CoinTwiceObj.SetEnable( up ); }
    }
    public static bool IsCoinTwice(){
        if( instance != null ){ return instance.CoinTwiceObj.IsEnable(); }
        return false;
    }
    /// <summary>
    /// Every medal type here passes this value to MedalMng.CoinCount when pocketed. Without a
    /// manager it is 1.
    /// </summary>
    public static int GetCoinTwice(){
        if( instance != null ){ return instance.CoinTwiceObj.GetUpCount(); }
        return 1;
    }
    public static float GetCoinTwiceTime(){
        if( instance != null ){ return instance.CoinTwiceObj.GetTwiceTime(); }
        return 0.0f;
    }
    public static void SetCoinTwiceTime( float time ){
        if( instance != null ){ instance.CoinTwiceObj.SetTwiceTime( time ); }
    }

    //----------------------------------------------------
    // 複数可ギミック操作
    //----------------------------------------------------
    // ゲームUI表示のSweepの予約情報
    public static Queue<int> GetSweepPool(){
        // Returns the live queue itself, so callers see the pending requests and can change them.
        // Without a manager, a new empty queue is returned on each call.
        if( instance != null ){ return instance.reqSweepQueue; }
        return new Queue<int>();
    }
    // ゲームUI表示のSweepの再生予約
    public static void GameSweep(){
        if( instance != null ){ instance.reqGameSweep(); }
    }
    // ゲームUI表示のSweepが再生されていない状態判定
    public static bool IsGameSweep(){
        // True only means that no game sweep is playing right now. Requests may still be queued.
        // It is also true without a manager.
        if( instance != null ){ return instance.isGameSweep(); }
        return true;
    }
    // ゲーム中演出としてのSweepの再生
    public static void FeverSweep(){
        // Unlike GameSweep, this spawns a sweep at once. It is not queued and does not wait for
        // battle.
        if( instance != null ){ instance.feverSweep(); }
    }
    // ゲーム中演出としてのSweepが再生中ではなく再生されていない状態判定
    public static bool IsSweep(){
        if( instance != null ){ return instance.isSweep(); }
        // True when no fever sweep object exists. That is also the case without a manager.
        return true;
    }

    public static void MaelStromGet(){
        if( instance != null ){ instance.MaelStromObj.Get(); }
    }
    public static bool IsMaelStromHave(){
        if( instance != null ){ return instance.MaelStromObj.IsHave(); }
        return false;
    }
    public static bool IsMaelStromUse(){
        if( instance != null ){ return instance.MaelStromObj.IsUse(); }
        return false;
    }
    public static void MaelStrom(){
        if( instance != null ){ instance.MaelStromObj.On(); }
    }
    public static float GetMaelStromTime(){
        if( instance != null ){ return instance.MaelStromObj.GetTime(); }
        return 0f;
    }
    public static void SetMaelStromTime( float time ){
        if( instance != null ){ instance.MaelStromObj.SetTime( time ); }
    }

//---------------------------
// ここから通常処理

    //----------------------------------------------------
    // 生成時処理
    //----------------------------------------------------
    void Awake ()
    {
        // ------
        // ゲームオブジェクト存在確認
        // 初の１つならインスタンスとして登録しゲームオブジェクト自身は破棄しない
        // 既に別のインスタンスがあるなら破棄する
        if( instance == null )
        {
            // Children are looked up only once, here. Gimmick components added later are not
            // picked up.
            instance = gameObject.GetComponent< GimmickMng >();
            reqSweepQueue   = new Queue<int>();
            WallObj         = gameObject.GetComponentInChildren< Wall >();
            RapidObj        = gameObject.GetComponentInChildren< RapidFire >();
            PrizeGiftObj    = gameObject.GetComponentInChildren< PrizeGift >();
            DevineGraceObj  = gameObject.GetComponentInChildren< DevineGrace >();
            SowrdofZeusObj  = gameObject.GetComponentInChildren< SwordofZeus >();
            CoinTwiceObj    = gameObject.GetComponentInChildren< CoinTwice >();
          MaelStromObj   =gameObject.GetComponentInChildren<MaelStrom>();
        }
        else
        {
            // Destroying the whole GameObject also removes its children, so only the first
            // manager's gimmicks stay active.
            Destroy( gameObject );
        }
    }

    //----------------------------------------------------
    // 以下はMonoBehaviourの機能呼び出しメソッド郡
    //----------------------------------------------------
    void Start ()
    {
    }
    void Update ()
    {
        // Both run every frame. The fever sweep is cleaned up in any state, while game sweeps
        // advance only in battle.
        exeSweep();    // ゲーム中演出でのSweep制御
        reqExeSweep(); // ゲームUI表示用Sweep制御
    }

    //----------------------------------------------------
    // 複数可ギミックの処理
    //----------------------------------------------------
    private void reqGameSweep(){
        reqSweepQueue.Enqueue( 1 );
    }
    private void reqExeSweep(){
        // Outside battle nothing is cleaned up or started, and requests stay queued until battle
        // resumes.
        if( ! Stage.IsBattle() ){ return; }

        // A finished sweep is destroyed in one frame. Because starting sits in the else branch,
        // the next queued request begins no earlier than the following frame.
        if( GameSweepObj != null ){
            if( GameSweepObj.IsEnd ){
                Destroy( GameSweepObj.gameObject );
                GameSweepObj = null;
            }
        }
        else{
            if( reqSweepQueue.Count > 0 ){
                GameObject sobj = Instantiate( sweep );
                // Keeps the spawned sweep in the manager's hierarchy.
                sobj.transform.parent = transform;
               GameSweepObj = sobj.GetComponent<Sweep>();
                // The request is removed only after a sweep has spawned, so at most one starts per
                // frame.
                reqSweepQueue.Dequeue();
            }
        }
    }
    private bool isGameSweep(){
        if( GameSweepObj != null ){ return false; }
        return true;
    }

    private void feverSweep(){
        GameObject sobj = Instantiate( sweep );
        sobj.transform.parent = transform;
        SweepObj = sobj.GetComponent<Sweep>();
    }
    private void exeSweep(){
        if( SweepObj != null ){
            if( SweepObj.IsEnd ){
                Destroy( SweepObj.gameObject);
                SweepObj = null;
            }
        }
    }
    private bool isSweep(){
        bool ret = true;
        if( SweepObj != null ){ ret = false; }
        return ret;
    }
}
