/*
 * Base class for per-platform store code. Its virtual members default to doing nothing or
 * returning false, NONE, zero or empty; the success queries return true. The shared part is a
 * start-purchase handshake. startPurchase checks the PaymentBackUp store, sends a request and sets
 * mStartState; startPurchaseExe, polled each frame, drives startRoutine until the reply becomes
 * StartResultCode, which startResultError maps to a PaymentResult. The class also holds the
 * receipt-post properties, status-code mapping, a timeout counter, indicator callbacks, debug
 * switches that inject or force codes, and a 40-line log.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Item record passed between the store layer and callers, both for item details (GetItemDat) and
/// for restored purchases (RestoreDelegate, GetRestoreList).
/// </summary>
public struct SPaymentData
{
    public string productid;
    public bool consume;
    public int ordernum;
    public string itemname;
    public string description;
    public string price;
    public float price_value;

    public SPaymentData( string productid, bool consume, int ordernum, string itemname, string description, string price, float price_value)
    {
        this.productid = productid;
        this.consume = consume;
        this.ordernum = ordernum;
        this.itemname = itemname;
        this.description = description;
        this.price = price;
        this.price_value = price_value;

    }

    public override string ToString()
    {
        string output;

        output = "productid : " + productid + Environment.NewLine ;
        output += "consume : " + consume + Environment.NewLine ;
        output += "ordernum : " + ordernum + Environment.NewLine ;
        output += "itemname : " + itemname + Environment.NewLine ;
        output += "description : " + description + Environment.NewLine ;
        output += "price : " + price + Environment.NewLine ;
        output += "price_value : " + price_value + Environment.NewLine;

        return output;
    }
}

public class PaymentInterface
{
    //バックアップエラーコード
    public enum BackUpErrorCode
    {
        NORMAL,     //正常
        DOUBT,      //場合によっては購入失敗
        DIFFICULT,  //購入失敗
    }

    //インジケーター
    public enum IndicateType
    {
        /// <summary>
        /// NONE (0) is also stopIndicator's default, meaning the stop call uses the type from the
        /// last startIndicator.
        /// </summary>
        NONE = 0,
        PRODUCT_LIST,   //商品一覧取得中
        PAYMENT,        //アイテム購入中
        RECEIPT,        //レシート取得中
        RESTORE,        //アイテム復元中
    }
    public delegate void IndicatorDelegate(IndicateType type);

    //購入結果
    public enum PaymentResult
    {
        /// <summary>
        /// NONE is the base GetPaymentResult value, and startResultError returns it for SUCCESS or
        /// NONE, meaning no error.
        /// </summary>
        NONE,
        SUCCESS,
        FAILED,
        CANCEL,
        DEFERRED,
        LIMIT,
        DIFFICULT,
        ERROR,
        TIMEOUT,
        RESTORE,
        WAIT,
    }

    //スタート処理結果
    public enum StartResult
    {
        /// <summary>
        /// In debug mode StartDebugCode is cast straight to this enum, so the order matters: 0
        /// NONE, 1 SUCCESS, 2 URLERROR, 3 ERROR, 4 TIMEOUT, 5 LIMIT.
        /// </summary>
        NONE,
        SUCCESS,
        URLERROR,
        ERROR,
        TIMEOUT,
        LIMIT,
    }

    public delegate void RestoreDelegate(SPaymentData data);
    /// <summary>
    /// Turns the raw start-response text into a StartResult; startPurchase uses
    /// startPurchaseCallBack when none is given.
    /// </summary>
    public delegate StartResult StartPurchaseCb(string json);

    //エラーコード
    public enum ErrorCode
    {
        //===共通部分===//
        NO_ERROR = 0,

        //スタート処理
        NOT_GAME_ID = 11001,            //ゲームIDがない
        NOT_PRODUCT_ID = 11002,         //Product_Idがjsonにない
        NOT_SAVE_START = 11003,         //スタート処理を合わせた回数が5回以下でエラー
        NOT_PAYMENT_LIMIT = 11004,      //アイテム購入回数制限

        //支払処理
        NOT_TID = 20001,                //Tidが
        NOT_MATCH_PRODUCTID = 20002,    //レシートの商品IDと保存しているスタートIDが一致してない
        NOT_BUNDLEID_RECEIPT = 20003,	//レシートの bundle_idがサーバー登録のものとが一致しない
        NOT_PRODUCTID_RECEIPT = 20004,  //レシートの product_idがサーバー登録のものとが一致しない

        //appstroe errorcode
        CANNOT_READ_JSON = 21000,       //jsonデータを読み込めない
        INVALID_RECEIPT = 21002,        //invalid-purchase-receipt
        UNABLE_AUTHENTICATE = 21003,    //iTunes　Connnect で sharedシークレットの入力に間違いがないか
        NOT_MATCH_KEY = 21004,          //購入に使った項目とレシート項目がマッチしない
        SERVER_ISNOT_AVAILABLE = 21005, //再試行
        SUBSCRIPTION_EXPIRED = 21006,   //自動更新サブスクリプション
        RECEIPT_FOR_TEST = 21007,       //iOSテストレシートをiOS本番環境に送る
        RECEIPT_FOR_PRODUCTION = 21008, //iOS本番レシートをiOSテスト環境に送る

        //google errocode
        FAILED_TO_VERIFY = 22000,       //Google 認証失敗
        IN_VERIFICATION = 22001,        //Google 認証中

    };

    //運営通信エラーコード
    public enum ENetErrorCode
    {
        ERROR_NONE,     //エラーなし
        ERROR_400,      //無効なリクエスト　リクエスト構文を見直す
        ERROR_403,      //サーバーにアクセスする権限なし
        ERROR_404,      //送信先で見つからない、行方不明
        ERROR_408,      //サーバーがリクエストを処理できない　時間を置いてリトライ
        ERROR_500,      //サーバー内でエラー発生　時間を置いてリトライ
        ERROR_503,      //サーバー側がメンテナンス等で一時的に処理できない
        ERROR_OTHER,
    };
    private string	mReceiptURL = string.Empty;				// レシート送信URL
	private WWWForm		mForm;	// レシート送信POST Data
    private string mReceiptResult;              //レシート送信結果

    /// <summary>
    /// Holds the last status code. startRoutine clears it to NO_ERROR when a request ends and
    /// replaces it with the server's "result" when the reply parses; statusCodeProc and the
    /// backup-failure path also set it.
    /// </summary>
    private int mResultCode;                    //レシート送信結果コード
    /// <summary>
    /// Set in this class only through SetPayResult.
    /// </summary>
    protected PaymentResult mPayRes;
    private string mTransactionID = string.Empty;
    /// <summary>
    /// Seconds timeOutExe waits before reporting a timeout; exposed as TimeOut.
    /// </summary>
    private float timeOut = 10.0f;
    /// <summary>
    /// The start request in flight; replaced on each non-debug startPurchase.
    /// </summary>
    private PaymentWWW startWWW;
  
    private StartResult mStartResultCode;
    /// <summary>
    /// Raw text of the last start reply whose "result" field was read; exposed as StartResultJson.
    /// </summary>
    private string mStartPurchaseJson;
    /// <summary>
    /// Handshake state: 0 is idle or finished, 1 is a request in flight, 2 means it ended before
    /// sending because the backup check failed, and 101 means a debug result is pending.
    /// </summary>
    private int mStartState;

    protected PaymentBackUp mBackUp;
    /// <summary>
    /// See SetBackupError for which changes it accepts.
    /// </summary>
    protected BackUpErrorCode mBackUPErrorFlg;
    protected StartPurchaseCb mStartPurchase;

    public void SetStartIndicator(IndicatorDelegate func)
    {
        mStartIndicator = func;
    }
    public void SetStopIndicator(IndicatorDelegate func)
    {
        mStopIndicator = func;
    }
    //各プラットフォーム独自処理
    public virtual void Init()
    {
    }

    // 結果取得
    public virtual bool IsPayment()
    {
        return false;
    }

    public virtual bool IsProductList()
    {
        return false;
    }

    //個別商品注文開始
    public virtual void ProductBuy(string product, string payload, int num, bool consume)
    {

    }
    //個別商品注文開始
    public virtual void ProductBuy(string product, string payload, int num, bool consume, string start_url, WWWForm post, StartPurchaseCb start_func)
    {

    }

    //商品一覧取得
    public virtual void RequestProductList(string[] productlist, bool[] consume)
    {

    }

    // 商品一覧取得完了
    public virtual bool IsProductListEnd()
    {
        return false;
    }

    public virtual bool ProductListSuccess()
    {
        return true;
    }

    //リストア
    public virtual void Restore(string[] productlist)
    {

    }

    // リストアコールバック登録
    public RestoreDelegate mRestoreDelegate = null;      //Storeからリストアを行うときに呼ばれるメソッド
    public void RestoreCallBack(RestoreDelegate func)
    {
        mRestoreDelegate = func;
    }

    // リストア確認
    public virtual bool IsRestore()
    {
        return false;
    }

    // リストア完了
    public virtual bool IsRestoreEnd()
    {
        return false;
    }

    // リストア成功
    public virtual bool RestoreSuccess()
    {
        return true;
    }

    // リストア結果取得
    public List<SPaymentData> GetRestoreList()
    {
        // Returns the list itself, not a copy, so ClearRestoreList also empties the list callers
        // hold.
        return mRestoreList;
    }

    public void ClearRestoreList()
    {
        mRestoreList.Clear();
    }

    // 購入・復元終了
    public virtual bool IsBuyEnd()
    {
        return false;
    }

    // 購入結果取得
    public virtual PaymentResult GetPaymentResult()
    {
        return PaymentResult.NONE;
    }

    // 商品一覧取得
    public virtual int GetItemListNum()
    {
        return 0;
    }

    // 商品情報取得
    public virtual SPaymentData GetItemDat(string productId)
    {
        SPaymentData data = new SPaymentData();
        return data;
    }

    // レシート取得
    public virtual string GetReceiptJson()
    {
        return string.Empty;
    }


    // 暗証情報取得
    public String ReceiptURL
    {
        get { return mReceiptURL; }
        set { mReceiptURL = value; }
    }
	// 送信POST
	public WWWForm Post
	{
		get
		{
			return mForm;
		}
		set
		{
			mForm = value;
		}
	}
    // 暗証結果取得
    public string ReceiptResult
    {
        get { return mReceiptResult; }
        set { mReceiptResult = value; }
    }
    // Transaction取得
    public string TransactionID
    {
        get { return mTransactionID; }
        set { mTransactionID = value; }
    }
    // 暗証結果コード設定
    public int ResultCode
    {
        get { return mResultCode; }
        set { mResultCode = value; }
    }
    public StartResult StartResultCode
    {
        get { return mStartResultCode; }
        protected set { mStartResultCode = value; }
    }
    public string StartResultJson { get { return mStartPurchaseJson; } }

    //未完了の購入処理があるか確認
    //ある場合　trueを返す
    public virtual bool UnfinishedTransaction()
    {
        //登録トランザクションが残っているか
        bool ret = false;
        if (mBackUp.GetBackUpNum() > 0)
        {
            ret = true;
        }
        // ToString(true) reloads the backup from PlayerPrefs. It runs even when logging is off,
        // because the argument is built before DebugLog checks its flag. The count tested above is
        // the one held before that reload.
        DebugLog(mBackUp.ToString(true));
        return ret;
    }

    //メインループ
    public virtual void Exe()
    {
    }

    public virtual void SetCallback()
    {

    }

    public virtual void DelCallback()
    {

    }

	// Interface用
	protected float deltaTime()
	{
		// Unscaled, so timeouts keep counting when Time.timeScale is 0 or slowed.
		return Time.unscaledDeltaTime;
	}
	
	protected void startPurchase( string url, WWWForm post, StartPurchaseCb start_func)
	{
        // Callers must poll startPurchaseExe until it returns true. The order is: optional debug
        // wipe of the backup, choose the callback, verify backup storage, optionally add the debug
        // field, then send.
        if (ReceiptDebugDelete)
        {
            mBackUp.DeleteBackUp();
        }
        mStartPurchase = start_func;
        if (mStartPurchase == null)
        {
            mStartPurchase = startPurchaseCallBack;
        }

        //トランザクションの保存を行う
        if ( !mBackUp.SaveVerify() )
        {
            //通信前に失敗してれば、購入失敗で終了
            SetPayResult(PaymentResult.FAILED);
            // State 2 makes startPurchaseExe report completion at once. StartResultCode keeps its
            // earlier value on this path, so the failure shows through the pay result and
            // ResultCode 11003.
            ResultCode = (int)ErrorCode.NOT_SAVE_START;
            mStartState = 2;
            return;
        }

        // May add a one-shot "Debug" field when PostDebug is on; see postDebugCode.
        postDebugCode(EDebugPostTiming.START_PURCHASE, ref post);
        DebugLog("Start url : " + url);
        if (!StartDebugMode)
        {
            startWWW = new PaymentWWW(url, post);
            mStartState = 1;
        }
        else
        {
            // Debug mode sends nothing; startPurchaseExe will then report StartDebugCode as the
            // result.
            mStartState = 101;
        }
        // Resets the counter that timeOutExe accumulates, so it counts from this request.
        timeOutCnt = 0.0f;
	}

    //ショップ起動時の通信
    private bool startRoutine()
    {
		// Advances the request once per call and returns true only on the call where it ends. On
		// that call the state goes to 0 and one result is stored: URLERROR, TIMEOUT, the
		// callback's result, or ERROR if parsing or the callback throws.
		bool fin_flg = false;

        startWWW.Update();
        if (startWWW.IsEnd())
        {
            ResultCode = (int)ErrorCode.NO_ERROR;
            mStartState = 0;

			fin_flg = true;

            if (startWWW.IsError())
            {
                DebugLog(startWWW.Error());
                mStartResultCode = StartResult.URLERROR;
            }
            else if (startWWW.IsTimeOut())
            {
                mStartResultCode = StartResult.TIMEOUT;
                startWWW = null;
            }
            else
            {
                try
                {
                    DebugLog(startWWW.GetText());
                    JsonData json = JsonMapper.ToObject(startWWW.GetText());
                    if (json != null)
                    {
                        // The server's numeric "result" is kept in ResultCode before the callback
                        // maps it. A missing or non-numeric "result" (a key or cast exception, not
                        // only a LitJson one), or a callback that throws, is reported as ERROR.
                        ResultCode = (int)json["result"];
                        mStartPurchaseJson = startWWW.GetText();
                        mStartResultCode = mStartPurchase(startWWW.GetText());
                    }
                    else
                    {
                        // ToObject returned no object; this is reported like a bad URL rather than
                        // as a server error.
                        mStartResultCode = StartResult.URLERROR;
                    }
                }
                catch (Exception)
                {
                    mStartResultCode = StartResult.ERROR;
                }
            }
        }
       
        return fin_flg;
    }
    //コールバック
    private StartResult startPurchaseCallBack(string json)
    {
        // Default mapping of the start reply. Result 0 passes the reply's "tid" to
        // PaymentManager.SetTransactionID and gives SUCCESS; 11004 gives LIMIT, and every other
        // code gives ERROR. For example, {"result":11004} yields LIMIT, which startResultError
        // turns into PaymentResult.LIMIT. Inside startRoutine, any exception here, such as a
        // missing "tid", becomes ERROR.
        StartResult code = StartResult.NONE;

        JsonData jdata = JsonMapper.ToObject(json);
        long errorCode = (long)jdata["result"];
        if (errorCode == 0)
        {
            string tr_id = (string)jdata["tid"];
            PaymentManager.SetTransactionID(tr_id);
            code = StartResult.SUCCESS;
        }
        else
        {
            // Only 11004 differs from the default; the cases for 11001 to 11003 give the same
            // ERROR.
            switch (errorCode)
            {
                case (long)ErrorCode.NOT_GAME_ID:
                    code = StartResult.ERROR;
                    break;

                case (long)ErrorCode.NOT_PRODUCT_ID:
                    code = StartResult.ERROR;
                    break;

                case (long)ErrorCode.NOT_SAVE_START:
                    code = StartResult.ERROR;
                    break;

                case (long)ErrorCode.NOT_PAYMENT_LIMIT:
                    code = StartResult.LIMIT;
                    break;

                default:
                    code = StartResult.ERROR;
                    break;
            }
        }

        return code;
    }

    //ショップ起動処理の実行
    protected bool startPurchaseExe()
    {
        // Poll once per frame after startPurchase. True means the outcome is ready:
        // StartResultCode, or the pay result in state 2. Idle state 0 returns false.
        bool ret = false;
        switch (mStartState)
        {
            case 1: // ゲーム通信中
                ret = startRoutine();
                break;

            case 2: //スタート処理終了
                // State 2 is not reset, so later calls keep returning true until the next
                // startPurchase.
                ret = true;
                break;
            case 101:
                // For example, StartDebugCode 5 becomes LIMIT and 1 becomes SUCCESS.
                mStartResultCode = (StartResult)StartDebugCode;
                mStartState = 0;
                ret = true;
                break;
            default:
                break;
        }

        return ret;
    }

    //ショップ起動エラー判定
    protected PaymentResult startResultError(StartResult result)
    {
        // SUCCESS and NONE map to NONE, meaning no error; URL errors and server errors both become
        // ERROR.
        PaymentResult code = PaymentResult.NONE;

        switch (result)
        {
            case StartResult.URLERROR:  //版に関するエラー
                code = PaymentResult.ERROR;
                break;

            case StartResult.ERROR:  // サーバーエラー
                code = PaymentResult.ERROR;
                break;

            case StartResult.TIMEOUT:  //　タイムアウト
                code = PaymentResult.TIMEOUT;
                break;

            case StartResult.LIMIT: // 購入限度額以上
                code = PaymentResult.LIMIT;
                break;
            default:
                break;
        }

        return code;
    }

	//共通敵ステータスコード処理
	protected PaymentResult statusCodeProc(int result)
	{
        // Logs the code as its ErrorCode name, or as the bare number if it has none. Only 0 counts
        // as success; every other code, listed or not, gives FAILED and is kept in ResultCode. For
        // example, 21007 gives FAILED with ResultCode 21007.
        DebugLog("Status Code : " + (ErrorCode)result);
        ResultCode = result;
        PaymentResult code = PaymentResult.NONE;

        switch (result)
        {
            case (int)ErrorCode.NO_ERROR:
                code = PaymentResult.SUCCESS;
                break;

            case (int)ErrorCode.CANNOT_READ_JSON:
                code = PaymentResult.FAILED;
                break;

            case (int)ErrorCode.SERVER_ISNOT_AVAILABLE:
                code = PaymentResult.FAILED;
                break;

            default:
                code = PaymentResult.FAILED;
                break;
        }
		return code;
	}

    //通信インジケーター
    public IndicatorDelegate mStartIndicator = null;
    public IndicatorDelegate mStopIndicator = null;
    /// <summary>
    /// Last type passed to startIndicator; a parameterless stopIndicator reuses it.
    /// </summary>
    private IndicateType mIndicateType;
    public bool IntrFlg
    {
        get
        {
            return mInterFlg;
        }
        set
        {
            mInterFlg = value;
        }
    }
    private bool mInterFlg = false;
    protected void startIndicator(IndicateType type)
    {
        // With no start delegate set, this does nothing and the type is not recorded either.
        if (mStartIndicator != null)
        {
            mIndicateType = type;
            mStartIndicator(type);
        }
    }

    protected void stopIndicator(IndicateType type = IndicateType.NONE)
    {
        if (mStopIndicator != null)
        {
            // For example, startIndicator(RESTORE) followed by stopIndicator() calls the stop
            // delegate with RESTORE; an explicit type overrides the stored one.
            if (type == IndicateType.NONE)
            {
                mStopIndicator(mIndicateType);
            }
            else
            {
                mStopIndicator(type);
            }
        }
    }

    // 結果設定
    public void SetPayResult(PaymentResult code)
	{
        UnityEngine.Debug.Log("SetPayResult : " + code );
        // With ReceiptDebugDelete on, every result, success included, also wipes the stored
        // backup.
        if (ReceiptDebugDelete)
        {
            mBackUp.DeleteBackUp();
        }
        mPayRes = code;
	}

    // リストア
    private float timeOutCnt;
    protected List<SPaymentData> mRestoreList;

    protected bool timeOutExe()
    {
        bool ret = false;
        // Adds this frame's unscaled time and returns true once the total reaches TimeOut. Only
        // startPurchase resets the total, so later calls keep returning true. With the 10 s
        // default at 60 fps, that is about 600 calls.
        timeOutCnt += deltaTime();
        if (timeOutCnt >= TimeOut)
            ret = true;
        return ret;
    }

    public PaymentInterface()
    {
        mStartState = 0;
        mDebugLog = false;
        mLogText = string.Empty;
        mDebugLogIdx = 0;
        // mDebugLogNum (40) is set by its initializer before this body runs, so the table gets 40
        // slots.
        mDebugLogTbl = new string[mDebugLogNum];
        // Creating PaymentBackUp loads the stored records at once, so UnfinishedTransaction has a
        // count from construction on.
        mBackUp = new PaymentBackUp();
        mBackUPErrorFlg = BackUpErrorCode.NORMAL;
    }

    public float TimeOut
    {
        get { return timeOut; }
        set { timeOut = value; }
    }

    //通信関連

    private ENetErrorCode netErrorCode;
    public ENetErrorCode NetErrorCode
    {
        get { return netErrorCode; }
    }

    protected int netRetryCount;            //通信リトライカウンター
    //リトライ系
    private const int DEF_NET_RETRY = 3;
    private int netRetry = DEF_NET_RETRY;
    public int NetRetry
    {
        get
        {
            return netRetry;
        }
        set
        { 
            netRetry = value;
        }
    }

    //バックアップの状態を設定する
    //全ての状態でSUCCESSを呼ぶと不整合が出るため、メインスレッド以外からは、この関数を呼ぶ
    public void SetBackupError(BackUpErrorCode code)
    {
        // NORMAL always applies. Other codes take effect only while the state is DOUBT, and
        // DIFFICULT then also sets the pay result to DIFFICULT. For example, NORMAL then DIFFICULT
        // is ignored, while DOUBT then DIFFICULT leaves both the state and the result at
        // DIFFICULT.
        if( code != BackUpErrorCode.NORMAL )
        {
            if( mBackUPErrorFlg == BackUpErrorCode.DOUBT )
            {
                mBackUPErrorFlg = code;
                if( code == BackUpErrorCode.DIFFICULT )
                {
                    SetPayResult(PaymentResult.DIFFICULT);
                }
            }
        }
        else
        {
            mBackUPErrorFlg = code;
        }
    }

    //デバック系

    private int mDebugLogNum = 40;

    //debug commit
    private bool mDebugMode = false;
    public bool DebugMode
    {
        get
        {
            return mDebugMode;
        }
        set
        {
            mDebugMode = value;
        }
    }

    //debug_post
    private bool mDebugPost = false;
    public bool PostDebug
    {
        get
        {
            return mDebugPost;
        }
        set
        {
            mDebugPost = value;
        }
    }
    private int mDebugPostCode;
    public int PostDebugCode
    {
        get
        {
            return mDebugPostCode;
        }
        set
        {
            mDebugPostCode = value;
        }
    }

    public enum PlatformID
    {
        PC,
        IOS,
        ANDROID,
    }

    //デバック開始処理用
    private bool mStartDebugMode = false;
    public bool StartDebugMode
    {
        get
        {
            return mStartDebugMode;
        }
        set
        {
            mStartDebugMode = value;
        }
    }
    /// <summary>
    /// Read only in handshake state 101, where it is cast straight to StartResult.
    /// </summary>
    private int mStartDebugCode;
    public int StartDebugCode
    {
        get
        {
            return mStartDebugCode;
        }
        set
        {
            mStartDebugCode = value;
        }
    }
    private bool mResultDebugMode = false;
    public bool ResultDebugMode
    {
        get
        {
            return mResultDebugMode;
        }
        set
        {
            mResultDebugMode = value;
        }
    }
    private int mResultDebugCode;
    public int ResultDebugCode
    {
        get
        {
            return mResultDebugCode;
        }
        set
        {
            mResultDebugCode = value;
        }
    }

    public enum EDebugPostTiming
    {
        START_PURCHASE,
        COmRECEIPT,
        iOS_RECEIPT,
        ANDROID_RECEIPT,
    }

    //debug receiptDelete
    private bool mReceiptDebugDelete = false;
    public bool ReceiptDebugDelete
    {
        get
        {
            return mReceiptDebugDelete;
        }
        set
        {
            mReceiptDebugDelete = value;
        }
    }


    protected void postDebugCode(EDebugPostTiming timing, ref WWWForm post)
    {
        // Adds PostDebugCode as a one-shot "Debug" form field. Codes up to 11003 go only on the
        // START_PURCHASE post; higher codes go only on a receipt post. For example, 11002 is added
        // to the start request, while 21002 is skipped there and added to the next receipt post.
        // Once the field is added, PostDebug turns off.
        if (!mDebugPost)
        {
            return;
        }
        bool error = false;
        if (mDebugPostCode <= (int)ErrorCode.NOT_SAVE_START)
        {
            if (timing == EDebugPostTiming.START_PURCHASE)
            {
                error = true;
            }
        }
        else
        {
            switch (timing)
            {
                case EDebugPostTiming.COmRECEIPT:
                case EDebugPostTiming.iOS_RECEIPT:
                case EDebugPostTiming.ANDROID_RECEIPT:
                    error = true;
                    break;
            }
        }

        if (error)
        {
            DebugLog("Debug Post : " + (ErrorCode)mDebugPostCode);
            post.AddField("Debug", mDebugPostCode);
            mDebugPost = false;
        }
    }

    public virtual void RefleshTransaction()
    {

    }

    //ログ用
    private string mLogText;
    private int mDebugLogIdx;
    private string[] mDebugLogTbl;
    private bool mDebugLog;
    public void DebugLogOn()
    {
        mDebugLog = true;
    }
    public bool IsDebugLog()
    {
        return mDebugLog;
    }
    public void DebugLog(string log)
    {
        // Does nothing unless DebugLogOn was called. Every call rebuilds the whole log text from
        // all 40 slots and writes empty slots as blank lines, so after three calls GetLog returns
        // those three lines and 37 empty ones.
        if (mDebugLog)
        {
            // Once the table is full (its last slot taken), lines shift up one slot and the newest
            // line always goes in the last slot, so only the latest 40 are kept.
            if (mDebugLogIdx >= mDebugLogNum - 1 && mDebugLogTbl[mDebugLogIdx] != null)
            {
                for (int i = 1; i < mDebugLogNum; i++)
                {
                    mDebugLogTbl[i - 1] = mDebugLogTbl[i];
                }
            }
            mDebugLogTbl[mDebugLogIdx] = log;
            mDebugLogIdx++;
            if (mDebugLogIdx >= mDebugLogNum)
            {
                mDebugLogIdx = mDebugLogNum - 1;
            }
            UnityEngine.Debug.Log(log);
            mLogText = string.Empty;
            for (int i = 0; i < mDebugLogTbl.Length; i++)
            {
                mLogText += mDebugLogTbl[i];
                mLogText += Environment.NewLine;
            }
        }
    }
    public void DebugLogClr()
    {
        // Ignored while logging is off; otherwise it empties the table and the text.
        if (mDebugLog)
        {
            mDebugLogIdx = 0;
            mDebugLogTbl = new string[mDebugLogNum];
            mLogText = string.Empty;
        }
    }
    public string GetLog()
    {
        return mLogText;
    }

    public void DeleteBackUp()
    {
        mBackUp.DeleteBackUp();
    }

    public virtual void SetLocalItem(SPaymentData[] itemlist)
    {

    }
}
