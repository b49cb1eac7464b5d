/*
 * Simulates in-app purchasing without a store. A caller starts a product list request, a purchase
 * or a restore, then calls Exe once per frame. Exe advances four step counters in a fixed order:
 * restore, product list, buy, then receipt. After a half-second wait, a purchase either finishes
 * at once when there is no receipt URL, or saves its receipt to mBackUp and posts the transaction
 * ID to the receipt URL. The reply's result code sets the payment result and, on success, deletes
 * the backup entry. Restore replays that same receipt check for each backed-up transaction.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class LocalPayment : PaymentInterface {
	/// <summary>
	/// Items handed in through SetLocalItem; getLocalProduct searches them by product ID and falls
	/// back to the first entry.
	/// </summary>
	SPaymentData[] LocalItem;
	/// <summary>
	/// Built by ProductListSeq with one entry per requested product ID; GetPaymentItem and
	/// GetItemDat search it.
	/// </summary>
	SPaymentData[] mItemData;
	/// <summary>
	/// Item being bought or restored; its productid is saved with the receipt and used to rebuild
	/// restore results.
	/// </summary>
	SPaymentData mNowItem;
	bool mIsProductList;
	bool mIsPayment;
	bool mIsProductListEnd;
	bool mIsRestoreEnd;
	bool mRestoreSuccess;
	bool mIsEnd;
	bool mRestoreFlg;
	string[] mProductList;
	bool[] mConsumeList;
	int mProductSeq;
	float mProductTim;
	/// <summary>
	/// Buy step: 0 idle, 1 waiting for the start request, 10 half-second wait then finish or send
	/// the receipt, 11 back to idle on the next frame while ReceiptSeq handles the check.
	/// </summary>
	int mBuySeq;
	float mBuyTim;
	/// <summary>
	/// Set to 10 while a receipt request is pending; ReceiptSeq does nothing in any other state.
	/// </summary>
	int mReceiptState;
	PaymentWWW recieptWWW;
	/// <summary>
	/// Restore step: 0 idle, 1 start the check for backup entry mRestoreIndex, 2 wait for that
	/// check to end.
	/// </summary>
	int mRestoreState;
	int mRestoreIndex;
	bool mRestoreConsumeEnd;
	//本番 開発時はfalse
	bool mServerTestFlg;
	// *** OverridePublicMethod *** //
	public override void Init() {
		//初期化
		mServerTestFlg = true;
		// Init must run before any request, because it turns server verification on and clears
		// every end flag and the payment result, so polls read as not finished.
		mIsPayment = true;
		mIsProductList = false;
		mIsEnd = false;
		mIsProductListEnd = false;
		mRestoreFlg = false;
		mIsRestoreEnd = false;
		mRestoreConsumeEnd = false;
		SetPayResult(PaymentInterface.PaymentResult.NONE);
		mReceiptState = 0;
		mRestoreState = 0;
	}
	
	public override bool IsPayment() {
		return mIsPayment;
	}
	
	public override bool IsProductList() {
		return mIsProductList;
	}
	
	/// <summary>
	/// Local purchase: skips the start request and begins at buy step 10, so the wait and receipt
	/// handling run on later Exe calls.
	/// </summary>
	public override void ProductBuy(string product, string payload, int num, bool consume)
	{
		DebugLog("Purchase...");
		DebugLog("Item : " + product);
		DebugLog("Num : " + num);
		SetPayResult(PaymentInterface.PaymentResult.WAIT);
		mBuySeq = 10;
		mIsEnd = false;
		// The product list must already be built, or mItemData is null; an unknown product falls
		// back to the first list item.
		mNowItem = GetPaymentItem(product);
		mNowItem.consume = consume;
		mNowItem.ordernum = num;
		startIndicator(PaymentInterface.IndicateType.PAYMENT);
	}
	
	/// <summary>
	/// Server purchase: begins at buy step 1, which waits for the start request sent here. With
	/// server testing off, no request is sent and step 1 reports success locally.
	/// </summary>
	public override void ProductBuy(string product, string payload, int num, bool consume, string start_url, WWWForm post, StartPurchaseCb start_func)
	{
		DebugLog("Start Purchase...");
		DebugLog("Item : " + product);
		DebugLog("Num : " + num);
		SetPayResult(PaymentInterface.PaymentResult.WAIT);
		mBuySeq = 1;
		mIsEnd = false;
		mNowItem = GetPaymentItem(product);
		mNowItem.consume = consume;
		mNowItem.ordernum = num;
		startIndicator(PaymentInterface.IndicateType.PAYMENT);
		if(!mServerTestFlg)
		{
			return;
		}
		startPurchase(start_url, post, start_func);
	}
	
	/// <summary>
	/// Starts the list step at 1, so IsProductListEnd stays false for at least the one second
	/// ProductListSeq waits.
	/// </summary>
	public override void RequestProductList(string[] productlist, bool [] consume)
	{
		DebugLog("ProductList start...");
		mIsProductListEnd = false;
		mIsProductList = false;
		mProductList = productlist;
		mConsumeList = consume;
		mProductTim = 0;
		mProductSeq = 1;
		startIndicator(PaymentInterface.IndicateType.PRODUCT_LIST);
	}
	
	public override bool IsProductListEnd() {
		return mIsProductListEnd;
	}
	
	public override bool ProductListSuccess() {
		return mIsProductList;
	}
	
	public override void Restore(string[] productlist)
	{
		// A null list or an empty backup ends the restore at once without showing the indicator;
		// otherwise RestoreSeq starts from entry 0 on the next Exe.
		if(productlist == null)
		{
			DebugLog("No ProductList");
			mIsRestoreEnd = true;
			return;
		}
		DebugLog("Restore start...");
		//データ取り出し
		if(mBackUp.GetBackUpNum() == 0)
		{
			DebugLog(" No Restore Item ");
			mIsRestoreEnd = true;
		}
		else
		{
			mRestoreList = new List<SPaymentData>();
			mRestoreConsumeEnd = false;
			mRestoreFlg = true;
			mIsRestoreEnd = false;
			mRestoreIndex = 0;
			mRestoreState = 1;
			
			startIndicator(PaymentInterface.IndicateType.RESTORE);
		}
	}
	
	public override bool IsRestore() {
		return mRestoreFlg;
	}
	
	public override bool IsRestoreEnd() {
		return mIsRestoreEnd;
	}
	
	public override bool RestoreSuccess() {
		return mIsProductList;
	}
	
	public override bool IsBuyEnd()
	{
		return mIsEnd;
	}

	public override PaymentInterface.PaymentResult GetPaymentResult()
	{
		return mPayRes;
	}

	public override int GetItemListNum() {
		return mItemData.Length;
    }

	/// <summary>
	/// Linear search; an item with an empty productid means not found, so callers test productid
	/// rather than null.
	/// </summary>
	public override SPaymentData GetItemDat(string productId) {
		for (int i = 0; i < mItemData.Length; i++) {
			if (mItemData[i].productid == productId) {
				return mItemData[i];
			}
		}
        return new SPaymentData {productid = string.Empty};
    }

	/// <summary>
	/// Must be called every frame. The order matters: RestoreSeq and ProductBuySeq may start a
	/// receipt request that ReceiptSeq polls in the same call, and RestoreSeq reads the flag
	/// ReceiptSeq set on the previous call.
	/// </summary>
	public override void Exe(){
		RestoreSeq();
		ProductListSeq();
		ProductBuySeq();
		ReceiptSeq();
	}

	void ProductListSeq()
	{
		switch (mProductSeq) {
		case 0:
			mProductTim = 0;
			break;
		case 1:
			// Unscaled time keeps the wait running even while Time.timeScale is 0.
			mProductTim += Time.unscaledDeltaTime;
			if(mProductTim >= 1.0f )
			{
				mProductSeq++;
			}
			break;
		case 2:
			// The length follows the requested list, e.g. four IDs give four entries.
			mItemData = new SPaymentData[mProductList.Length];
			for(int i=0;i<mProductList.Length;i++)
			{
				mItemData[i] = new SPaymentData();
			}
			mIsProductList = true;
			mIsProductListEnd = true;
			mProductSeq = 0;
			stopIndicator(PaymentInterface.IndicateType.NONE);
			break;
		}
	}

	void RestoreSeq()
	{
		switch (mRestoreState) {
		case 1:
			// Each pass loads the backup entry at mRestoreIndex and verifies it through the same
			// receipt path a purchase uses.
			PaymentBackUp.Data data = mBackUp.GetData(mRestoreIndex);
			mNowItem = GetPaymentItem(data.mProductID);
			TransactionID = data.mTransactionID;
			mRestoreConsumeEnd = false;
			this.netRetryCount = 0;
			StartVerifyReceipt(ReceiptURL);
			mRestoreState++;
			break;
		case 2:
			if(mRestoreConsumeEnd)
			{
				// A failed entry is skipped by moving the index on. A successful one was deleted
				// from the backup by the success path, so the index is put back and the loop ends
				// once the index reaches the shrinking backup count.
				mRestoreIndex++;
                if (mPayRes == PaymentInterface.PaymentResult.SUCCESS)
                {
                    mRestoreList.Add(GetPaymentItem(mNowItem.productid));
                    mRestoreIndex--;
                }
				
				if(mRestoreIndex >= mBackUp.GetBackUpNum())
				{
					DebugLog(" Restore End ");
					mRestoreFlg = false;
					mIsRestoreEnd = true;
					mRestoreState = 0;       
					stopIndicator(PaymentInterface.IndicateType.NONE);
				}
				else
				{
					mRestoreState = 1;
				}
			}
			break;
		}
	}

	void ProductBuySeq()
	{
		switch (mBuySeq) {
		case 0:
			mBuyTim = 0;
			break;
		case 1:
			// False means the start request is still running, so the step stays 1.
			if(startPurchaseExeLocal())
			{
				if(this.StartResultCode == StartResult.SUCCESS)
				{
					DebugLog("Purchase...");
					mBuySeq = 10;
				}
				else
				{
					DebugLog(StartResultCode.ToString());
					// A failed start ends the purchase with the error mapped from the start code,
					// and no receipt is saved.
					SetPayResult(startResultError(StartResultCode));
					stopIndicator(PaymentInterface.IndicateType.NONE);
					mIsEnd = true;
					mBuySeq = 0;
				}
			}
			break;
		case 10:
			mBuyTim += deltaTime();
			if (mBuyTim >= 0.5f) {
				// With no receipt URL the purchase ends here without a backup; result debug mode
				// replaces SUCCESS with the chosen code.
				if (this.ReceiptURL == string.Empty) {
					//サーバーへリクエストしない形です
					DebugLog("No Reciept");
					if (!this.ResultDebugMode) {
						DebugLog("SUCCESS");
						SetPayResult (PaymentInterface.PaymentResult.SUCCESS);
					} else {
					    SetPayResult ((PaymentInterface.PaymentResult)this.ResultDebugCode);
					}
					//ここでインジケータ消してる
					stopIndicator (PaymentInterface.IndicateType.NONE);
					mIsEnd = true;
					mBuySeq = 0;
				} else if (mBackUp.SaveReceipt (TransactionID, mNowItem.productid, GetReceiptJson())) {
					DebugLog(mBackUp.ResultString());
					if (!this.ResultDebugMode) {
						//サーバーへリクエストして、レシートを検証する形です
						this.netRetryCount = 0;
						startIndicator (PaymentInterface.IndicateType.RECEIPT);
						StartVerifyReceipt (ReceiptURL);
						// Step 11 only returns to idle; mIsEnd is set later by ReceiptSeq when the
						// reply arrives.
						mBuySeq++;
					} else {
						SetPayResult ((PaymentInterface.PaymentResult)this.ResultDebugCode);
						stopIndicator (PaymentInterface.IndicateType.NONE);
						mIsEnd = true;
						mBuySeq = 0;
					}
				} else {
					//バックアップに失敗の場合、購入失敗で終了
					DebugLog ("but backup error");
					DebugLog (mBackUp.ResultString ());
					SetPayResult (PaymentInterface.PaymentResult.FAILED);
					stopIndicator (PaymentInterface.IndicateType.NONE);
					mIsEnd = true;
					mBuySeq = 0;
				}
			}
			break;
		case 11:
			mBuySeq = 0;
			break;
		}
	}

	bool startPurchaseExeLocal()
	{
		// Start debug mode forces the chosen start code. With server testing off the start always
		// succeeds; otherwise startPurchaseExe is polled until it finishes.
		if (StartDebugMode) {
			StartResultCode = (StartResult)StartDebugCode;
			return true;
		} else {
			//サーバーをもたない場合テスト
			if(mServerTestFlg)
			{
				return startPurchaseExe();
			}
			else
			{
				StartResultCode = PaymentInterface.StartResult.SUCCESS;
				return true;
			}
		}
	}
	
	void ReceiptSeq()
	{
		int state = mReceiptState;
		if (state != 10) {
			return;
		}
		bool end = recieptRoutine();
		if (end) {
			// During a restore, the end of a check only signals RestoreSeq through
			// mRestoreConsumeEnd; the purchase end flag and the indicator are left for RestoreSeq.
			mIsEnd = true;
			if(mRestoreFlg){
				mRestoreConsumeEnd = true;
				mIsEnd = false;
			}
			if(mIsEnd)
			{
				stopIndicator(PaymentInterface.IndicateType.NONE);
			}
			mReceiptState = 0;
		}
	}

	//レシートの正当性をサーバーに問い合わせる処理
	void StartVerifyReceipt(string url)
    {

		// With server testing off, verification succeeds at once and deletes the backup entry.
		// mReceiptState is not set, so ReceiptSeq stays idle.
		if(!mServerTestFlg){
			//サーバーで検証をしない場合は、成功にして
			mPayRes = PaymentResult.SUCCESS;
			//直接消す
			mBackUp.Delete(TransactionID);
			mIsEnd = true;
			if(mRestoreFlg){
				mRestoreConsumeEnd = true;
				mIsEnd = false;
			}
			return;
		}
		//POSTの追加
		WWWForm post = new WWWForm();
		post.AddField("PlatformID", 0);
		//TID：TransactionID
		post.AddField("TID", this.TransactionID);
		post.AddField("Data", "receipt");
		post.AddField("Option", "option");

        // The form is passed by ref, so the debug step may replace it.
        postDebugCode(EDebugPostTiming.COmRECEIPT, ref post);
		DebugLog(url);
		//URLとInfoの値を渡して、リクエストする
		recieptWWW = new PaymentWWW(url,post);
		//終了待ち
		mReceiptState = 10;
	}
	/// <summary>
	/// Advances the request once per call and returns true only when it has ended. The result is
	/// SUCCESS only if the reply parses and statusCodeProc maps its result field to SUCCESS.
	/// </summary>
	bool recieptRoutine()
	{
		bool result = false;
		recieptWWW.Update();
		if (recieptWWW.IsEnd ()) {
			result = true;
			if (recieptWWW.IsError ()) {
				DebugLog(recieptWWW.Error());
				//エラー
				SetPayResult (PaymentInterface.PaymentResult.DIFFICULT);
			} else if (recieptWWW.IsTimeOut ()) {
				//タイムアウト
				SetPayResult (PaymentInterface.PaymentResult.TIMEOUT);
				//シーケンスを戻す
				mReceiptState = 0;
				recieptWWW = null;
			} else {
				//リクエストの結果を代入する
				try {
					// Provisional result: the JSON result field overwrites it, and a parse error
					// turns it into DIFFICULT.
					SetPayResult (PaymentInterface.PaymentResult.SUCCESS);
					ReceiptResult = recieptWWW.GetText ();
					JsonData jsonData = JsonMapper.ToObject(ReceiptResult);
					if(!(jsonData==null))
					{
						mPayRes = this.statusCodeProc((int)jsonData["result"]);
						if (mPayRes == PaymentResult.SUCCESS) {
							mBackUp.Delete (TransactionID);
							DebugLog (mBackUp.ResultString ());
							DebugLog("SUCCESS");
						} else {
							// A non-success code keeps the backup entry, so a later Restore can
							// check it again.
							SetBackupError (PaymentInterface.BackUpErrorCode.DIFFICULT);
						}
					}
					else
					{
						SetBackupError (PaymentInterface.BackUpErrorCode.DIFFICULT);
						SetPayResult (PaymentInterface.PaymentResult.FAILED);
					}
				} catch (JsonException) {
					SetPayResult(PaymentInterface.PaymentResult.DIFFICULT);
				}
			}
		}
		return result;
	}

	SPaymentData GetPaymentItem(string product)
	{
		// Returns the first match, or mItemData[0] when none matches; an empty list throws.
		SPaymentData paydata = mItemData[0];
		for(int i = 0;i < mItemData.Length;i++){
			if(mItemData[i].productid == product) {
				paydata = mItemData[i];
				break;
			}
		}
		return paydata;
	}

	//ローカルとして登録しているアイテムのみから取得
	SPaymentData getLocalProduct(string product)
	{
		SPaymentData paydata = LocalItem[0];
		foreach (SPaymentData l in LocalItem)
		{
			if (l.productid == product)
			{
				paydata = l;
				break;
			}
		}
        return paydata;
	}

    public override void SetLocalItem(SPaymentData[] itemlist)
    {
        LocalItem = itemlist;
    }

	/// <summary>
	/// Call after Init, since Init sets this flag to true.
	/// </summary>
	public void SetServerTestFlg(bool flg){
		mServerTestFlg = flg;
	}
}
