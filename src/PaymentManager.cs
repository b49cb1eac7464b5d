/*
 * Exposes in-app purchasing as static calls on one PaymentManager component, which forwards them
 * to a PaymentInterface object (an AndroidPayment built in Init). The component drives that object
 * through Update, OnEnable and OnDisable. A product list set with SetProductList or UpdateProduct
 * is split into parallel ID and consumable-flag arrays. The buy calls, RequestProductList and
 * Restore all read those arrays, so the list must be set before them. Each purchase carries a
 * payload from the registered delegate or else a fixed key. Most calls do nothing and return
 * neutral defaults when there is no live instance or no payment object, and the debug hooks are
 * empty apart from the log calls.
 */
using UnityEngine;
using System.Collections.Generic;

//
//	支払い管理
//	・複数プラットフォームに対応するために抽象化は必要
//
public class PaymentManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; the Unity bool conversion used in the checks below also treats a
	/// destroyed instance as absent.
	/// </summary>
	public static PaymentManager instance = null;

//	パブリック変数
//	ペイロード取得デリゲート
	public delegate	string GetPayload();

//	プロダクトリストを設定する
	public static void SetProductList( SProductDat[] productlist )
	{
		// Replaces the whole list and rebuilds the ID and flag arrays, so the item indexes used by
		// the index-based ProductBuy follow this array's order.
		if( instance ){
			instance.mProductList = productlist;
			instance.ProductListDiv();
		}
	}
//	プロダクトデータを取得する
	public static SProductDat GetProductDat( int index )
	{
		if( instance ){
			// index must lie within the list last set; with no instance a default struct comes
			// back, with a null productid and consume false.
			return instance.mProductList[index];
		}
		SProductDat dat = new SProductDat();
		return dat;
	}
//	プロダクトデータを設定する
	public static void UpdateProduct( int index, SProductDat dat )
	{
		if( instance ){
			// Only an existing slot can be replaced; the derived arrays are rebuilt, so a changed
			// consume flag takes effect on the next purchase.
			instance.mProductList[index] = dat;
			instance.ProductListDiv();
		}
	}

//	購入判定用URL
	public static void SetReceiptURL( string url )
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.ReceiptURL = url;
		}
	}
//	取引IDを設定
	public static void SetTransactionID( string trsid )
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.TransactionID = trsid;
		}
	}
//	ペイロードデリゲート登録関数
	public static void SetPayload( GetPayload payload )
	{
		if( instance ){
			instance.GetPayloadCallback = payload;
		}
	}
//	タイムアウトの設定(サーバーインタフェースがタイムアウトする場合の設定用)
	public static void SetTimeOut( float timeout )
	{
		if( instance ){
			instance.mPayment.TimeOut = timeout;
		}
	}
//  処理開始インジケータのデリゲート設定
	public static void SetStartIndicator( PaymentInterface.IndicatorDelegate	func )
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.SetStartIndicator( func );
		}
	}
//  処理終了インジケータの設定
	public static void SetStopIndicator( PaymentInterface.IndicatorDelegate	func )
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.SetStopIndicator( func );
		}
	}
//	支払う状態か？
	public static bool IsPayment()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.IsPayment();
		}
		return false;
	}

//  プロダクトを購入
	public static void ProductBuy( string product, int num )
	{
		if( instance ){
			instance.Buy( product, num );
		}
	}
//  プロダクトを購入
	public static void ProductBuy( int itemindex, int num )
	{
		if( instance ){
			instance.Buy( itemindex, num );
		}
	}
//  プロダクトを購入
	public static void ProductBuy(
        string product, int num,
        string start_url, WWWForm post = null,
        PaymentInterface.StartPurchaseCb start_func = null
    )
	{
		if( instance ){
			instance.Buy( product, num, start_url, post, start_func );
		}
	}
//  プロダクトを購入
	public static void ProductBuy(
        int itemindex, int num,
        string start_url, WWWForm post = null,
        PaymentInterface.StartPurchaseCb start_func = null
    )
	{
		if( instance ){
			instance.Buy( itemindex, num, start_url, post, start_func );
		}
	}

//  商品リストを問い合わせ
	public static void RequestProductList()
	{
		if( instance && instance.mPayment != null ){
			// Sends the derived ID and consume arrays, which stay null until SetProductList has
			// run.
			instance.mPayment.RequestProductList( instance.productlist, instance.consumeflg );
		}
	}
//  商品リスト問い合わせ終了判定
	public static bool IsProductListEnd()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.IsProductListEnd();
		}
		return false;
	}
//  商品リスト問い合わせ結果
	public static bool ProductListSuccess()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.ProductListSuccess();
		}
		return false;
	}

//  リストアを実行
	public static void Restore()
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.Restore( instance.productlist );
		}
	}
//  リストア処理中のコールバック取得
	public static void RestoreCallBack( PaymentInterface.RestoreDelegate func )
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.RestoreCallBack( func );
		}
	}
//	リストア終了判定
	public static bool IsRestoreEnd()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.IsRestoreEnd();
		}
		return false;
	}
//  過去の売買成立リストを取得できたか？
	public static bool RestoreSuccess()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.RestoreSuccess();
		}
		return false;
	}
//	リストアで取得した過去の取引リストの取得
	public static List<SPaymentData> GetRestoreList()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.GetRestoreList();
		}
		return null;
	}
//	リストアで取得したリストのクリア
	public static void ClearRestoreList()
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.ClearRestoreList();
		}
	}

//  決済処理終了か？
	public static bool IsBuyEnd()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.IsBuyEnd();
		}
		// With no payment object this reports finished rather than false, so a loop that waits on
		// it stops.
		return true;
	}
//	決済結果取得
	public static PaymentInterface.PaymentResult GetPaymentResult()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.GetPaymentResult();
		}
		return PaymentInterface.PaymentResult.NONE;
	}
//	決済処理結果取得(プラットフォーマーのレスポンスコード)
	public static int ResultCode()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.ResultCode;
		}
		return 0;
	}
//	ネットエラーコード取得
	public static PaymentInterface.ENetErrorCode GetNetErrorCode()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.NetErrorCode;
		}
		return PaymentInterface.ENetErrorCode.ERROR_NONE;
	}
//	ネット通信のリトライ回数の変更
	public static void ChangeNetRetry( int count )
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.NetRetry = count;
		}
	}
//  商品情報を取得
	public static SPaymentData GetItemDat( string productId )
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.GetItemDat( productId );
		}
		SPaymentData dat = new SPaymentData();
		return dat;
	}
//  購入アイテム数を取得
	public static int GetItemListNum()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.GetItemListNum();
		}
		return 0;
	}
//	未完了のトランザクションがあるか？
	public static bool UnfinishedTransaction()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.UnfinishedTransaction();
		}
		return false;
	}
//	処理中断要求
	public static bool Interrupt()
	{
		if( instance && instance.mPayment != null ){
			// Only reads the payment object's interrupt flag; nothing here sets it.
			return instance.mPayment.IntrFlg;
		}
		return false;
	}

// デバッグ用(このビルドでは無効)
	public static void DebugRefleshTransaction()
	{
	}

	/// <summary>
	/// This debug hook and those below (but DebugLogOn) are empty or return fixed values: the start
	/// and result debug codes report 1, the rest false or 0.
	/// </summary>
	public static void PostDebugMode( bool flg )
	{
	}
	public static bool GetPostDebugMode()
	{
		return false;
	}
	public static void SetPostDebugCode( int code )
	{
	}
	public static int GetPostDebugCode()
	{
		return 0;
	}
	public static void DebugLogOn()
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.DebugLogOn();
		}
	}
//	デバッグ用ログ
	public static void SetDebugLog( string log )
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.DebugLog( log );
		}
	}
	public static string GetDebugLog()
	{
		if( instance && instance.mPayment != null ){
			return instance.mPayment.GetLog();
		}
		return System.String.Empty;
	}
//	デバッグ状態中か？
	public static bool IsOnDebugMode()
	{
		return false;
	}
	public static void DebugMode( bool flg )
	{
	}
	public static bool GetDebugMode()
	{
		return false;
	}
	public static void SetStartDebugMode( bool flg )
	{
	}
	public static bool GetStartDebugMode()
	{
		return false;
	}
	public static void SetStartDebugCode( int code )
	{
	}
	public static int GetStartDebugCode()
	{
		return 1;
	}
	public static void SetResultDebugMode( bool flg )
	{
	}
	public static bool GetResultDebugMode()
	{
		return false;
	}
	public static void SetResultDebugCode( int code )
	{
	}
	public static int GetResultDebugCode()
	{
		return 1;
	}
	public static void ReceiptDebugDelete( bool flg )
	{
	}
	public static bool GetReceiptDebugDelete()
	{
		return false;
	}
	public static void DeleteBackUp()
	{
	}
//  ローカルアイテムリストをセットする
	public static void SetLocalItem( SPaymentData[] itemlist )
	{
		if( instance && instance.mPayment != null ){
			instance.mPayment.SetLocalItem( itemlist );
		}
	}

//  Unity イベント関数
	private void Awake()
	{
//MonoBehaviour自身のインスタンス
		if( instance == null ){
			// GetComponent returns this type's component on the same object; Init runs before the
			// object is marked to survive scene loads.
			instance = this.gameObject.GetComponent<PaymentManager>() ;
//初期化
			Init();
//DontDestroyOnLoadでシーン遷移での破棄を回避
			DontDestroyOnLoad(this.gameObject);
		}
		else {
//既にインスタンスが存在する場合は自身を破壊
			Destroy(this.gameObject);
		}
	}
	
//  初期化
	private void Init()
	{
//GooglePlay用の支払い処理インスタンスを作る
		mPayment = new AndroidPayment();
		// The Google Play key goes to the Prime31 plugin before the payment object's own Init
		// runs.
		Prime31.GoogleIAB.init( googleplay_key );
		if( mPayment != null ){
			mPayment.Init();
		}
	}
	
//  Unity イベント関数
	private void Start()
	{
	}

//  Unity イベント関数
	void Update()
	{
		if( mPayment != null ){
			// Exe advances the payment object's work once per frame and stops while this component
			// is disabled.
			mPayment.Exe();
		}
	}

//  Unity イベント関数
	void OnEnable()
	{
		if( mPayment != null ){
Debug.Log( "Payment OnEnable" );
			// Unity calls OnEnable after Awake, so on the first enable mPayment already exists and
			// its callbacks get registered; OnDisable removes them, and each later re-enable
			// registers them again.
			mPayment.SetCallback();
		}
	}
	
//  Unity イベント関数
	void OnDisable()
	{
		if( mPayment != null ){
Debug.Log( "Payment OnDisable" );
			mPayment.DelCallback();
		}
	}

//  プロダクトを購入
	private void Buy( string productid, int num )
	{
		if( mPayment != null ){
			// Consumable status is looked up by ID, and an ID missing from the list is bought as
			// non-consumable; MakePayload runs once per purchase, so the delegate can return a
			// fresh value each time.
			mPayment.ProductBuy( productid, MakePayload(), num, IsConsume( productid ) );
		}
	}
//  プロダクトを購入
	private void Buy( int itemindex, int num )
	{
		if( mPayment != null ){
			// itemindex is a position in the list passed to SetProductList and must be within it.
			mPayment.ProductBuy( productlist[itemindex], MakePayload(), num, consumeflg[itemindex] );
		}
	}
//  プロダクトを購入
	private void Buy(
        string productid, int num,
        string start_url, WWWForm post,
        PaymentInterface.StartPurchaseCb start_func
    )
	{
		if( mPayment != null ){
			mPayment.ProductBuy( productid, MakePayload(), num, IsConsume( productid ), start_url, post, start_func );
		}
	}
//  プロダクトを購入
	private void Buy(
        int itemindex, int num,
        string start_url, WWWForm post,
        PaymentInterface.StartPurchaseCb start_func
    )
	{
		if( mPayment != null ){
			// Same as the index overload above, with the start URL, form and callback passed
			// through unchanged.
			mPayment.ProductBuy( productlist[itemindex], MakePayload(), num, consumeflg[itemindex], start_url, post, start_func );
		}
	}

//  商品IDからテーブルのインデックスを取得
	private int GetProductIndex( string productid )
	{
		int	index = -1;
		// Linear search that returns the first match or -1; productid must not be null, since
		// Equals is called on it.
		for( int i = 0; i < productlist.Length; ++i ){
			if( productid.Equals( productlist[i] ) ){
				index = i;
				break;
			}
		}
		return index;
	}
//  消費型のプロダクトか？
	private bool IsConsume( string productid )
	{
		int id = GetProductIndex( productid );
		Debug.Log( "consume idx : " + id );
		if( id != -1 ){
			return consumeflg[id];
		}
		return false;
	}

//	コードの組み立て
	private string MakePayload()
	{
		// A registered delegate wins over payload_key, and SetPayload(null) goes back to the fixed
		// key.
		if( GetPayloadCallback != null ){
			return GetPayloadCallback();
		}
		return payload_key;
	}

//	商品情報リストをIDと消費フラグに分ける
	private void ProductListDiv()
	{
		// Both arrays are rebuilt at the list's length: {("a",true),("b",false)} gives productlist
		// {"a","b"} and consumeflg {true,false}, and an empty list gives two empty arrays.
		productlist = new string[mProductList.Length];
		consumeflg  = new bool[mProductList.Length];
		for( int i = 0; i < mProductList.Length; ++i ){
			productlist[i] = mProductList[i].productid;
			consumeflg[i]  = mProductList[i].consume;
            if (mPayment != null)
            {
                mPayment.DebugLog("product id : " + productlist[i] + " consume : " + consumeflg[i]);
            }
		}
	}
	
//	商品IDがリストに含まれているか？
	private bool IsProductIDMulti( string[] list, string productid )
	{
		bool ret = false;
		for( int i = 0; i < list.Length; ++i ){
			if( list[i] == productid ){
				ret = true;
				break;
			}
		}
		return ret;
	}
	
//	privateインナー変数
	// 商品リスト
	private SProductDat[]	mProductList;
	// 商品リスト(IDと消費フラグだけ)
	private string[]		productlist;
	private bool[]			consumeflg;
	private GetPayload		GetPayloadCallback = null;
	
	// 支払い処理インスタンス
	private PaymentInterface	mPayment = null;

	// GooglePlayの支払い用公開鍵
	private string	googleplay_key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	private string	payload_key = "YOUR_PAYLOAD_KEY";

	public static void DebugPayment( bool servertest = true )
	{
	}

}
