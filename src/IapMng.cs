/*
 * Drives in-app purchases through one persistent component whose per-frame state machine wraps
 * PaymentManager. On start it registers the product list and indicator callbacks, waits for the
 * list, then restores unfinished transactions, showing one dialog per restored item before
 * settling in WAIT. Buy switches the machine to BUY; when the store reports an end, the result is
 * credited or turned into an error message. The END state then raises isBuyEnd, so callers polling
 * IsBuyEnd and IsBuySuccess see the outcome.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class IapMng : MonoBehaviour {
	public static IapMng    instance = null;

    enum EStoreState{
        WAIT,
        GETPRODUCT,
        INTERRUPT,//起動時などに常にfinishしておく処理
        RESTORE,//不完全移行完了待ち
        RESTORE_DRAW,//購入遷移表示待ち
        BUY,//Buy完了待ち
        RESWAIT,//購入レシート完了待ち

        END,//終了処理
        ERROR
    }

	//アプリ側のアイテム
	static SProductDat[] ProductList = {
        new SProductDat("buddycoin.coin1",true),///通貨１購入
		new SProductDat ("buddycoin.coin2",true),///通貨２購入
		new SProductDat ("buddycoin.coin3",true),///通貨３購入
		new SProductDat ("buddycoin.coin4",true),///通貨４購入
		new SProductDat ("buddycoin.coin5",true),///通貨５購入
		new SProductDat ("buddycoin.gacha",true),///ガチャ
	};

	EStoreState mState;
	/// <summary>
	/// Sub-step of RestoreExe: 0 opens the dialog for the current item, 1 waits for it, 2 advances
	/// to the next item.
	/// </summary>
	int mRestoreState;
	int mRestoreIndex;
	/// <summary>
	/// State entered once the restore flow finishes or is skipped.
	/// </summary>
	EStoreState mRestoreNextState;
	string buyitem;
    bool isBuyEnd;
    bool isBuySuccess;
    System.Action buySuccessFunc;

	//課金で取得できた通貨料
	static Dictionary<string, int> purchasedCoins;
    //この商品の価格取得
	public static SPaymentData GetItem(int index) {
		return PaymentManager.GetItemDat (ProductList [index].productid);
	}
	//この商品の価格取得
	public static SPaymentData GetItem(string productid) {
		return PaymentManager.GetItemDat (productid);
	}
	//購入開始
	public static void Buy(string productid) {
        // Without an instance nothing is started; IsBuyEnd then reports true and IsBuySuccess
        // false, so a polling caller ends at once without success.
        if (instance != null)
        {
            instance.isBuyEnd = false;
            instance.isBuySuccess = false;
            instance.buyitem = productid;
            PaymentManager.ProductBuy(productid, 1);
            instance.buySuccessFunc = null;
            // Sets BUY whatever the current state is, so a call during product fetch or restore
            // replaces that flow.
            instance.mState = EStoreState.BUY;
        }
	}
	/// <summary>
	/// Same as the overload above, except that func runs inside buyItemSave after a successful or
	/// restored purchase, before the currency is credited.
	/// </summary>
	public static void Buy(string productid, System.Action func) {
		if (instance != null) {
			instance.isBuyEnd = false;
            instance.isBuySuccess = false;
			instance.buyitem = productid;
			PaymentManager.ProductBuy (productid,1);
			instance.buySuccessFunc = func;
			instance.mState = EStoreState.BUY;
		}
	}
    //購入　終了してるか
    public static bool IsBuyEnd()
    {
        if (instance != null)
        {
            // Reset to false by Buy and set true only by the END state, one Update after the
            // result dialog closes or after a plain success.
            return instance.isBuyEnd;
        }
        else
        {
            //課金無し環境
            return true;
        }
    }
    //購入成功したかどうか
    public static bool IsBuySuccess()
    {
        if (instance != null)
        {
            return instance.isBuySuccess;
        }
        else
        {
            return false;
        }
    }

    void Awake() {
        // The first instance is kept across scene loads and any later copy destroys itself, so the
        // static accessors reach the first one.
        if (instance == null)
        {
            instance = gameObject.GetComponent<IapMng>();
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

	void Start () {
		//支払いシステムから結果が届くのを登録
		registPayment();
        // Update waits here until PaymentManager reports that the product list request has ended.
        mState = EStoreState.GETPRODUCT;
	}
	

    void Update()
    {
        switch (mState) {
            case EStoreState.GETPRODUCT:
                if (PaymentManager.IsProductListEnd())
                {
					Debug.Log("product end");
					// Restore runs next, with WAIT as the state to return to afterwards.
					RestoreStart(EStoreState.WAIT);
                }
                break;
            case EStoreState.RESTORE:
                if(PaymentManager.IsRestoreEnd()){
                    // A null or empty restore list skips the dialogs and goes straight to the
                    // stored next state.
                    if (PaymentManager.GetRestoreList() != null && PaymentManager.GetRestoreList().Count > 0){
                        //表示するリストをもっている
                        mRestoreIndex = 0;
                        mRestoreState = 0;
                        mState = EStoreState.RESTORE_DRAW;
                    }else{
                        //表示するリストを持たない。
                        mState = mRestoreNextState;
                    }
                }
                break;
            case EStoreState.RESTORE_DRAW:
                {
                    if (RestoreExe())
                    {
                        mState = mRestoreNextState;
                    }
                }
                break;
            case EStoreState.BUY:
                // Polled each frame; paymentResult moves the state to RESWAIT, which either waits
                // for a dialog callback or is replaced by END directly.
                if(PaymentManager.IsBuyEnd()){
					paymentResult();
                }
                break;
			case EStoreState.RESWAIT://メッセージを表示中か、レシートの処理を待っている
                break;
            case EStoreState.END:
                // Marks the purchase finished for IsBuyEnd pollers and returns to idle.
                isBuyEnd = true;
                mState = EStoreState.WAIT;
                break;
        }
    }
    //支払いシステムといろいろ連携
    void registPayment(){
        //インジケータの表示デリゲートの登録
        PaymentManager.SetStartIndicator(new PaymentInterface.IndicatorDelegate(startIndicatorDelegate));
        PaymentManager.SetStopIndicator (new PaymentInterface.IndicatorDelegate(stopIndicatorDelegate));
        //リストの登録
        PaymentManager.SetProductList(ProductList);
        //リストの取得
        PaymentManager.RequestProductList();
    }

    void startIndicatorDelegate(PaymentInterface.IndicateType type)
    {
        // mini starts true, so every type except PRODUCT_LIST opens the small indicator; PAYMENT
        // and RECEIPT open it with alpha 0, while RESTORE and any unlisted type use alpha 1.
        bool mini = true;
        float alpha = 1.0f;
        switch (type) {
            case PaymentInterface.IndicateType.PRODUCT_LIST:
                alpha = 1.0f;
                mini = false;
                break;
            case PaymentInterface.IndicateType.PAYMENT:
                alpha = 0.0f;
                break;
            case PaymentInterface.IndicateType.RECEIPT:
                alpha = 0.0f;
                break;
            case PaymentInterface.IndicateType.RESTORE:
                alpha = 1.0f;
                break;
        }
        if (mini)
        {
            LoadingUIMgr.Instance().OpenIndicator(alpha);
        }
    }

	void stopIndicatorDelegate (PaymentInterface.IndicateType type){
		// Closes regardless of type, including PRODUCT_LIST, for which no indicator was opened.
		LoadingUIMgr.Instance().CloseIndicator();
	}

    //レストアを開始する
	void RestoreStart(EStoreState next){
        //商品リスト取得中ではないか
		if (!PaymentManager.IsProductListEnd ())
            return;
        //商品リスト取得が出来ていないのではないか（レストアせずに次の状態へ）
		if (!PaymentManager.ProductListSuccess ()) {
			// Without a product list there is nothing to restore, so the flow moves straight to
			// the next state.
			mState = next;
            return;
		}
        //同名のレストアはしてはならない
		if (mState == EStoreState.RESTORE)
            return;
		if (mState == EStoreState.RESTORE_DRAW)
            return;
        //レストア要求
        PaymentManager.Restore();
        // mRestoreNextState is read by Update when RESTORE or RESTORE_DRAW finishes.
        mState = EStoreState.RESTORE;
		mRestoreNextState = next;
		Debug.Log ("restore start");
    }
    //レストアとれたものを表示する
	bool RestoreExe(){
		bool ret = false;
        switch (mRestoreState) {
            case 0:
                // Moves to the waiting sub-step before the dialog opens; only the dialog's OK
                // callback sets sub-step 2. With two items the steps run 0, 1, 2 for index 0, then
                // 0, 1, 2 for index 1, and that final step returns true.
                mRestoreState++;
                SPaymentData drawItem = PaymentManager.GetRestoreList()[mRestoreIndex];
                string title = string.Empty;
                string msg = string.Empty;
                UIMessageWindow.OpneMiniOK(title, msg, ()=>{
					UIMessageWindow.Msg.Close();
                    mRestoreState = 2;
                });
                break;
            case 1:
                //ダイアログ表示中
                break;
            case 2:
                mRestoreIndex++;
                if (mRestoreIndex >= PaymentManager.GetRestoreList().Count) {
                    // After the last item the list is cleared and unfinished transactions are
                    // settled, which ends RESTORE_DRAW.
                    PaymentManager.ClearRestoreList();
                    PaymentManager.UnfinishedTransaction();
                    ret = true;
                } else {
                    mRestoreState = 0;
                }
                break;
        }
	    return ret;
    }

    //支払いの結果が届いたので、処理をする
	void paymentResult(){
		PaymentInterface.PaymentResult result = PaymentManager.GetPaymentResult ();
        switch (result) {
			// RESTORE counts as a success too and credits the item.
			case PaymentInterface.PaymentResult.SUCCESS:
			case PaymentInterface.PaymentResult.RESTORE:
                //成功表示を出す
				successResult (result);
			break;
			default:
                //エラー表示を出す
				failedResult (result);
			break;
        }
	}
	//成功表示を出す
	void successResult(PaymentInterface.PaymentResult result){
		SPaymentData item = PaymentManager.GetItemDat (buyitem);
        string title = string.Empty;
		// Set before crediting; a failed purchase leaves it at the false that Buy set.
		isBuySuccess = true;

		String msg = String.Empty;
		switch(result){
			case PaymentInterface.PaymentResult.SUCCESS:
				// Both result kinds use the same text, and msg is shown only for RESTORE.
				msg = string.Format(TextManager.GetText(TextTag.PaymentBuy_Success),item.itemname);
				break;
			case PaymentInterface.PaymentResult.RESTORE:
				msg = string.Format(TextManager.GetText(TextTag.PaymentBuy_Success),item.itemname);
			break;
		}


		//アイテムを実際に渡したり
		buyItemSave ();
        //Analytics
        Analytics.PurchaseBuy(buyitem);

		//レシートの処理が帰ってくるのを待つ (プロダクトリスト取得中なら失敗の感じもするが、考慮しない)
		mState = EStoreState.RESWAIT;

		//表示
		if (result == PaymentInterface.PaymentResult.RESTORE) {
			//レストアの時はシステム上は成功しているのだが表示的に…
			UIMessageWindow.OpneMiniOK(title,msg,()=>{
				UIMessageWindow.Close();
				mState = EStoreState.END;});
		}else{
            //通常
            Debug.Log("buy success");
			// A plain success skips the dialog and reaches END on the next Update.
			mState = EStoreState.END;
        }
    }
    //エラー表示を出す
	void failedResult(PaymentInterface.PaymentResult result){
		//レシートの処理が帰ってくるのを待つ (プロダクトリスト取得中なら失敗の感じもするが、考慮しない)
		mState = EStoreState.RESWAIT;

		SPaymentData item = PaymentManager.GetItemDat (buyitem);
		String title = String.Empty;
		String msg = String.Empty;
		switch (result) {
			case PaymentInterface.PaymentResult.DEFERRED:
				msg =  TextManager.GetText(TextTag.PaymentError_Deferred);
				break;
			case PaymentInterface.PaymentResult.CANCEL:
				msg =  TextManager.GetText(TextTag.PaymentError_Cancel);
				break;
			case PaymentInterface.PaymentResult.FAILED:
				// The store's result code picks the text: 11001 and 11002 share one message, 11003
				// and 21005 each have their own, and any other code, including 0, uses the generic
				// failure text with the code inserted.
				int code = PaymentManager.ResultCode();
				switch (code) {
					case 0:
						msg = string.Format (TextManager.GetText (TextTag.PaymentError_Failed),0);
						break;
					case 11001:
					case 11002:
						msg = string.Format (TextManager.GetText (TextTag.PaymentError_SafeFailed),code);
						break;
					case 11003:
						msg = string.Format (TextManager.GetText (TextTag.PaymentError_SaveFailed), code);
						break;
					case 21005:
						msg = string.Format (TextManager.GetText (TextTag.PaymentError_RecieptServerFaild), code);
						break;
					default:
						msg = string.Format (TextManager.GetText (TextTag.PaymentError_Failed), code);
						break;
				}
				break;
			case PaymentInterface.PaymentResult.DIFFICULT:
				// DIFFICULT reuses the generic text, with the enum's integer value as the code.
				msg = string.Format (TextManager.GetText (TextTag.PaymentError_Failed),(int)result);
				break;
			case PaymentInterface.PaymentResult.ERROR:
			case PaymentInterface.PaymentResult.TIMEOUT:
				msg = TextManager.GetText (TextTag.NetError_Retry);
				break;
		}

		// A result not listed above shows an empty message; every failure waits for OK before END.
		UIMessageWindow.OpneMiniOK(title,msg,()=>{
			UIMessageWindow.Close();
			mState = EStoreState.END;
		});

	}
    //課金して入った通貨を計算する
	void buyItemSave(){
        // The caller's callback runs before the currency is added and saved.
        if (buySuccessFunc != null)
        {
            buySuccessFunc();
        }
        //通貨変化
		switch (buyitem) {
            case "buddycoin.coin1":
                // Each coin product adds its fixed medal amount and reports the same amount to
                // Fdb; an unlisted product ID adds nothing, but the file is still saved below.
                MedalMng.AddBuyMedal(500);
			    Fdb.PurchaseCoin(PaymentManager.GetItemDat("buddycoin.coin1"),500);
                    break;
		    case "buddycoin.coin2":
				MedalMng.AddBuyMedal(2000);
			    Fdb.PurchaseCoin(PaymentManager.GetItemDat("buddycoin.coin2"),2000);
                    break;
            case "buddycoin.coin3":
				MedalMng.AddBuyMedal(5000);
			    Fdb.PurchaseCoin(PaymentManager.GetItemDat("buddycoin.coin3"),5000);
                    break;
            case "buddycoin.coin4":
				MedalMng.AddBuyMedal(15000);
			    Fdb.PurchaseCoin(PaymentManager.GetItemDat("buddycoin.coin4"),15000);
                    break;
            case "buddycoin.coin5":
				MedalMng.AddBuyMedal(30000);
			    Fdb.PurchaseCoin(PaymentManager.GetItemDat("buddycoin.coin5"),30000);
                    break;
            case "buddycoin.gacha":
				//ガチャチケは使わないｗ
				break;
            case "buddycoin.maelstrom":
                GimmickMng.MaelStromGet();
                Analytics.ItemBuy(2);
                break;
		}
		LocalFileMng.Save ();
    }
}
