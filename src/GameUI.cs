/*
 * HUD for the main game. Static setters let other managers push coin, level, enemy, orb and slot
 * values into the live instance, and each does nothing while there is none. Awake builds one
 * thumbnail per slot root and wires the buttons. Update times out the skill name banner and polls
 * GimmickMng for gimmick times. Buttons open the gacha scene additively or a window under
 * windowRoot. They are ignored unless TouchManager focus is GAME, which opening a window moves
 * away from.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//----------------------------------------------------
// ゲーム画面（HUD）
// 各マネージャから毎フレーム/イベントで値が届く
// ボタンからガチャ・モンスター一覧・ショップ・オプションを開く
//----------------------------------------------------
public class GameUI : MonoBehaviour {

	/// <summary>
	/// Set by every Awake, so the last GameUI to wake receives the static calls.
	/// </summary>
	private static GameUI instance = null;

	// スキル名の表示時間
	private const float skillNameSec = 2.0f;

	// ステータス表示
	public Text  coinText;				// 所持コイン
	public Text  stockCoinText;			// 発射待ちコイン
	public Text  lvText;				// プレイヤーレベル
	public Image expGauge;				// 経験値ゲージ
	/// <summary>
	/// setOrb shows the first num of these and hides the rest.
	/// </summary>
	public Image[] orbImages;			// オーブ（3つ）

	// 敵表示
	public Text  enemyHpText;
	public Image enemyHpGauge;
	public Text  enemyNameText;

	// 演出表示
	public GameObject skillName;		// スキル名の帯
	public Text  skillNameText;
	public GameObject fever;			// フィーバー表示

	// 編成中モンスター（4スロット）
	public GameObject  prefThumbnail;	// MonsterThumbnailControllerのプレハブ
	/// <summary>
	/// thumbnailRoots, weakGauges and thumbnails share slot indices. Awake indexes weakGauges by
	/// the root count, so it needs at least that many entries.
	/// </summary>
	public Transform[] thumbnailRoots;
	public Image[]     weakGauges;		// 弱攻撃ゲージ

	// ギミックの残り時間アイコン（0:壁 1:高速射出 2:ゼウスの剣）
	public EffecacyMedalController[] effecacyMedals;

	// ボタン
	public Button gachaBtn;
	public Button shopBtn;
	public Button optionBtn;
	public Button maelstromBtn;			// 大渦巻を持っている間だけ出る

	// ウィンドウ
	public Transform  windowRoot;
	public GameObject prefShopList;		// ShopListController
	public GameObject prefOptionWindow;	// OptionWindowController
	public GameObject prefMonsterList;	// MonsterListController

	private MonsterThumbnailController[] thumbnails;
	/// <summary>
	/// Seconds left for the skill name banner; 0 or below means nothing is pending.
	/// </summary>
	private float skillNameTime;

	//----------------------------------------------------
	// 外部からの表示更新
	//----------------------------------------------------
	public static void SetCoinNum( int num ){
		if( instance != null ){ instance.coinText.text = num.ToString(); }
	}
	public static void SetStockCoin( int num ){
		if( instance != null ){ instance.stockCoinText.text = num.ToString(); }
	}
	public static void SetLv( int lv ){
		if( instance != null ){ instance.lvText.text = lv.ToString(); }
	}
	public static void SetExpGauge( float rate ){
		if( instance != null ){ instance.expGauge.fillAmount = rate; }
	}
	public static void SetOrb( int num ){
		if( instance != null ){ instance.setOrb( num ); }
	}
	public static void SetEnemyHP( int hp, float rate ){
		if( instance != null ){
			instance.enemyHpText.text = hp.ToString();
			instance.enemyHpGauge.fillAmount = rate;
		}
	}
	public static void SetEnemyName( string name ){
		if( instance != null ){ instance.enemyNameText.text = name; }
	}
	public static void ShowSkillName( string name ){
		if( instance != null ){ instance.showSkillName( name ); }
	}
	public static void FeverMode(){
		if( instance != null ){ instance.fever.SetActive( true ); }
	}
	public static void FeverModeEnd(){
		if( instance != null ){ instance.fever.SetActive( false ); }
	}
	public static void MaelStromOn(){
		if( instance != null ){ instance.maelstromBtn.gameObject.SetActive( true ); }
	}
	public static void MaelStromOff(){
		if( instance != null ){ instance.maelstromBtn.gameObject.SetActive( false ); }
	}
	// スロットのモンスターのサムネイル（入れ替えたモンスターのゲージも出す）
	public static void SetMonsterThumnail( int slot, int monsterID ){
		if( instance != null ){
			// A null lookup means the slot was emptied. The old thumbnail is destroyed and a fresh
			// empty one is made, instead of calling Init with an ID that has no data.
			if( MonsterTbl.Instance.GetData( monsterID ) == null ){
				// 空いたスロットは空のサムネイルに作り直す
				Destroy( instance.thumbnails[slot].gameObject );
				instance.thumbnails[slot] = instance.makeThumbnail( slot );
			}else{
				instance.thumbnails[slot].Init( monsterID );
			}
			// Every slot's gauge is redrawn, so the changed slot shows its new monster's fill.
			instance.setWeakGauge();
		}
	}
	// 弱攻撃ゲージの更新（ポケットインごと）
	public static void SetMonsterThumbnail(){
		if( instance != null ){ instance.setWeakGauge(); }
	}
	// ガチャから戻る
	public static void BackGame(){
		if( instance != null ){ instance.backGame(); }
	}

	// スロットのサムネイル生成
	MonsterThumbnailController makeThumbnail( int slot ){
		MonsterThumbnailController thumb = Util.InstantiateChild( thumbnailRoots[slot], prefThumbnail ).GetComponent<MonsterThumbnailController>();
		thumb.SetFrameColor( slot );
		// サムネイルを押すとそのスロットの編成（モンスター一覧）を開く
		thumb.SetSelectDelegate( OnMonsterList, slot );
		return thumb;
	}

	//----------------------------------------------------
	// 生成時処理
	//----------------------------------------------------
	void Awake(){
		instance = this;

		thumbnails = new MonsterThumbnailController[thumbnailRoots.Length];
		for( int i = 0; i < thumbnailRoots.Length; i++ ){
			thumbnails[i] = makeThumbnail( i );
			// Gauges start empty until setWeakGauge runs with real counts.
			weakGauges[i].fillAmount = 0.0f;
		}

		gachaBtn.onClick.AddListener( OnGacha );
		shopBtn.onClick.AddListener( OnShop );
		optionBtn.onClick.AddListener( OnOption );
		maelstromBtn.onClick.AddListener( OnMaelStrom );

		// Banner, fever and maelstrom start hidden; showSkillName, FeverMode and MaelStromOn show
		// them later.
		skillName.SetActive( false );
		fever.SetActive( false );
		maelstromBtn.gameObject.SetActive( false );
	}

	void Update(){
		// スキル名は一定時間で消す
		if( skillNameTime > 0.0f ){
			// Uses Time.deltaTime rather than a TimeMng channel, so TimeMng scales do not stretch
			// the 2 second display.
			skillNameTime -= Time.deltaTime;
			if( skillNameTime <= 0.0f ){
				skillName.SetActive( false );
			}
		}

		// ギミックが始まった（延びた）ら残り時間アイコンを出す
		setEffecacy( 0, GimmickMng.newWallTime() );
		setEffecacy( 1, GimmickMng.newfireTime() );
		setEffecacy( 2, GimmickMng.newatkTime() );
	}

	private void setOrb( int num ){
		for( int i = 0; i < orbImages.Length; i++ ){
			// With three images and num 2, the first two show and the third hides; a num above the
			// count shows them all.
			orbImages[i].gameObject.SetActive( i < num );
		}
	}

	private void showSkillName( string name ){
		skillNameText.text = name;
		skillName.SetActive( true );
		skillNameTime = skillNameSec;
	}

	private void setWeakGauge(){
		for( int i = 0; i < weakGauges.Length; i++ ){
			MonsterStatus.SInfo info = MonsterStatus.GetSlotMonster( i );
			if( info.Data != null ){
				// Fill is the counter over the monster's WeakAtkGuage, so 3 of 5 gives 0.6. Slots
				// whose Data is null are left as they were.
				weakGauges[i].fillAmount = (float)MonsterStatus.GetMonsterAtkWeakGaugeCount( i ) / info.Data.WeakAtkGuage;
			}
		}
	}

	/// <summary>
	/// time is the gimmick's new total; an icon whose view is gone (its time ran out) is built
	/// again, a live one restarts its countdown.
	/// </summary>
	private void setEffecacy( int index, float time ){
		if( time <= 0.0f ){ return; }
		EffecacyMedalController medal = effecacyMedals[index];
		if( medal.transform.childCount == 0 ){
			medal.Init( index, time );
		} else {
			medal.set( time );
		}
	}

	private void backGame(){
		// Undoes OnGacha: unloads the additive Gacha scene, returns focus to GAME and shows the
		// HUD again.
		SceneManager.UnloadSceneAsync( "Gacha" );
		TouchManager.ChangeFocus( TouchManager.Focus.GAME );
		gameObject.SetActive( true );
	}

	//----------------------------------------------------
	// ボタン
	// ウィンドウが開いている間（フォーカスがGAMEでない間）は押せない
	//----------------------------------------------------
	void OnGacha(){
		if( TouchManager.GetFocus() != TouchManager.Focus.GAME ){ return; }
		// ガチャ中はHUDを隠す（フォーカス・BGMはGachaMainが切り替える）
		SceneManager.LoadScene( "Gacha", LoadSceneMode.Additive );
		gameObject.SetActive( false );
		SoundManager.PlaySE( "BUTTON_MAIN" );
	}

	void OnShop(){
		if( TouchManager.GetFocus() != TouchManager.Focus.GAME ){ return; }
		ShopListController shop = Util.InstantiateChild( windowRoot, prefShopList ).GetComponent<ShopListController>();
		shop.Open();
		// 閉じるとGAMEに戻りバナーも出る
		TouchManager.ChangeFocus( TouchManager.Focus.SHOP );
		MelletiaBannerView.SetVisible( false );
		SoundManager.PlaySE( "BUTTON_MAIN" );
	}

	void OnOption(){
		if( TouchManager.GetFocus() != TouchManager.Focus.GAME ){ return; }
		OptionWindowController option = Util.InstantiateChild( windowRoot, prefOptionWindow ).GetComponent<OptionWindowController>();
		option.Init();
		TouchManager.ChangeFocus( TouchManager.Focus.OPTION );
		SoundManager.PlaySE( "BUTTON_MAIN" );
	}

	// フォーカス(MONSTERLIST)はInitが切り替える
	void OnMonsterList( int slot ){
		if( TouchManager.GetFocus() != TouchManager.Focus.GAME ){ return; }
		MonsterListController list = Util.InstantiateChild( windowRoot, prefMonsterList ).GetComponent<MonsterListController>();
		// Unlike shop and option, focus is left to Init here.
		list.Init( slot );
		SoundManager.PlaySE( "BUTTON_MAIN" );
	}

	void OnMaelStrom(){
		if( TouchManager.GetFocus() != TouchManager.Focus.GAME ){ return; }
		// 持っていて、まだ使っていない時だけ
		if( GimmickMng.IsMaelStromHave() && !GimmickMng.IsMaelStromUse() ){
			GimmickMng.MaelStrom();
			SoundManager.PlaySE( "BUTTON_MAIN" );
		}
	}
}
