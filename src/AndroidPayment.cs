/*
 * Runs Google Play in-app billing through Prime31's GoogleIAB for PaymentInterface, as polled
 * state machines fed by asynchronous IAB events. Listing products, restoring and buying all begin
 * with queryInventory. queryInventorySucceededEvent then builds the item table, starts the restore
 * walk, or, during a buy, replays an existing purchase or starts a new one, optionally after a
 * start-purchase server call. The caller must call Exe every frame: it advances restoreExe and the
 * mState machine, which waits on start-purchase and receipt-check responses. Each step is mirrored
 * in mBackUp, keyed by TransactionID, so unfinished purchases can be matched on restore.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Prime31;
using System;
using LitJson;

public class AndroidPayment : PaymentInterface
{
	
	/// <summary>
	/// Product IDs from RequestProductList; mConsumeTbl holds the consumable flag at the same
	/// index, and getProductIndex searches this order.
	/// </summary>
	private string[] mProductTbl = null;
	private bool[] mConsumeTbl = null;
	
	/// <summary>
	/// Owned purchases from the latest non-buy inventory query; restoreExe walks it by
	/// mRestoreIndex and RefleshTransaction consumes every entry.
	/// </summary>
	private List<GooglePurchase> mPurchaseList = null;
	
	
	/// <summary>
	/// Purchase being verified or consumed; GetReceiptJson and startcheckReceipt read it, so it
	/// must be set before either runs.
	/// </summary>
	private GooglePurchase mGooglePurchase = null;
	
	//商品価格用
	private SPaymentData[] mItemData = null;
	/// <summary>
	/// Item of the current buy or restore step; its consume flag decides whether a purchase or a
	/// passed receipt check is followed by consumeProduct or finishes at once.
	/// </summary>
	private SPaymentData mNowItem;
	
	/// <summary>
	/// True when the buy found an existing purchase of the product and replayed it, so a later
	/// consume reports RESTORE instead of SUCCESS and the receipt indicator is not shown.
	/// </summary>
	private bool mIsBuyRestore = false;  //購入時に、ペンディングの処理

	/// <summary>
	/// Flat copy of a GooglePurchase for LitJson, with purchaseState stored as the enum name.
	/// </summary>
	private struct SPurchaseLocal
	{
		public string packageName;			
		public string orderId;			
		public string productId;
		public string developerPayload;
		public string type;
		public long purchaseTime;
		public string purchaseState;  //Prime31.GooglePurchase.GooglePurchaseState    
		public string purchaseToken;
		public string signature;
		public string originalJson;
		
	}

	/// <summary>
	/// Set by both ProductBuy overloads and cleared by RequestProductList and Restore; it sends the
	/// next inventory result down the buy path instead of rebuilding the item table.
	/// </summary>
	private bool mIsBuySeq = false;

	private bool mIsProductList = false;
	private bool mIsPayment = false;
	private bool mIsProductListEnd = false;
	private bool mIsRestoreEnd = false;
	
	private bool mIsBuyEnd = false;

	private bool mIsEnd = false;

	/// <summary>
	/// Main sequence: 0 idle, 1 waiting for the inventory callback, 2 polling the start-purchase
	/// request, 3 store purchase started, 10 polling receipt verification.
	/// </summary>
	private int mState = 0;

	/// <summary>
	/// Restore sequence: 0 idle, 1 inspect the purchase at mRestoreIndex, 2 wait for its consume or
	/// check to finish, 10 advance to the next purchase.
	/// </summary>
	private int mRestoreState = 0;

	private int mRestoreIndex = 0;

	//Restore
	private bool mRestoreNow = false;

	//Consume
	private bool mRestoreConsumeEnd = false;

	/// <summary>
	/// Raised when a receipt request starts, so Exe logs the state once.
	/// </summary>
	private bool recieapt_st = false;



	/// <summary>
	/// Used only when startUrl is not empty; the plain ProductBuy overload clears it so the
	/// inventory callback buys directly.
	/// </summary>
	private string startUrl;
	private WWWForm startPost= null;
	private StartPurchaseCb startFunc = null;


	public AndroidPayment():base()
	{

	}

	//通信準備(Init)
	public override void Init()
	{

		// Resets the list, restore and buy flags and both state machines; mIsPayment is kept,
		// since only the billing support events change it.
		mIsProductList = false;
		mIsEnd = false;
		
		mIsProductListEnd = false;
		mIsRestoreEnd = false;

		SetPayResult(PaymentResult.NONE);

		mState = 0;
		mRestoreState = 0;

	}
	
	public override bool IsPayment()
	{
		// Reflects the last billingSupported or billingNotSupported event; false until one
		// arrives.
		return mIsPayment; 	
	}
	
	public override bool IsProductList()
	{
		return mIsProductList;
	}
	
	
	//購入
	public override void ProductBuy(string product, string payload, int num, bool consume)
	{
		// The item lookup below reads mItemData, so a product list must have been received first;
		// an unlisted product falls back to the first listed item.
		this.mIsBuyRestore = false;  //購入時の復帰状態
		SetPayResult(PaymentResult.WAIT);
		ResultCode = 0;

		
		mIsEnd = false;
		
		//何もせずに購入
		//新規購入と、セミオープンを兼用
		
		mIsBuySeq = true;
		
		// An empty startUrl makes the inventory callback call purchaseProduct directly instead of
		// running the start-purchase request.
		startUrl = string.Empty;
		startFunc = null;

		mNowItem = getPaymentItem(product);
		mNowItem.ordernum = num;
		
		startIndicator(IndicateType.PAYMENT);
		
		string[] plist = new string[1]{product};
		// The purchase itself starts in queryInventorySucceededEvent, which first looks for an
		// existing purchase of this product.
		GoogleIAB.queryInventory(plist);	
	}
	
	
	
	//Start_URLへの対応版
	public override void ProductBuy(string product, string payload, int num, bool consume, string start_url, WWWForm post, StartPurchaseCb start_func)
	{
		this.mIsBuyRestore = false;  //購入時の復帰状態
		mIsEnd = false;
		
		//新規購入と、セミオープンを兼用
		mIsBuySeq = true;
		ResultCode = 0;
		SetPayResult(PaymentResult.WAIT);
		
		mNowItem = getPaymentItem(product);
		mNowItem.ordernum = num;
		
		startIndicator(IndicateType.PAYMENT);
		
		// Kept until the inventory callback, which passes them to startPurchase and moves mState
		// to 2.
		startUrl = start_url;
		startPost = post;
		startFunc = start_func;
		
		string[] _productID = new string[1]{product};
		GoogleIAB.queryInventory(_productID);
		
		// Exe does nothing in state 1; it only marks that the buy waits for the inventory
		// callback.
		mState = 1;
		
	}
	
	
	
	public override void RequestProductList(string[] productlist, bool[] consume)
	{
		DebugLog("ProductList start...");
		
		//内部フラグの初期化
		mIsProductListEnd = false;
		mIsProductList = false;
		// Clearing the buy and restore flags makes the inventory result build the item table
		// without starting a restore walk.
		mIsBuySeq = false;
		this.mRestoreNow = false;

		
		// consume must be at least as long as productlist, because the item table reads it by the
		// same index.
		mProductTbl = productlist;	
		mConsumeTbl = consume;
		
		//Log
		for(int i = 0; i < mProductTbl.Length; i++)
		{
			DebugLog("product : " + mProductTbl[i]);	
			
		}
		
		GoogleIAB.queryInventory(mProductTbl);	
		
		startIndicator(PaymentInterface.IndicateType.PRODUCT_LIST);
	}
	
	//商品リストの受信が終わったか
	public override bool IsProductListEnd()
	{
		return mIsProductListEnd;
	}
	
	//商品リストが取得できたか
	public override bool ProductListSuccess()
	{
		return mIsProductList;
	}
	
	public override void Restore(string[] productlist)
	{
		// With no list the restore ends at once, IsRestoreEnd turns true and no query is sent.
		if(productlist == null)
		{
			DebugLog("No ProductList");	
			mIsRestoreEnd = true;
			return;
		}
		DebugLog("Restore start...");
		ResultCode = 0;
		// Collects the items restored in this run; each one is added when its consume or direct
		// report finishes.
		mRestoreList = new List<SPaymentData>();

		mIsProductList = false;
		mIsRestoreEnd = false;
		//リストアシーケンス用のフラグ。
		mRestoreNow = true;
		mIsBuySeq = false;
		mRestoreIndex  = 0;
		mRestoreState = 0;

		
		// The inventory callback loads the item table, prunes mBackUp and, when purchases exist,
		// sets mRestoreState to 1 so Exe starts walking them.
		GoogleIAB.queryInventory(productlist);

		
		//無限サークル
		startIndicator(IndicateType.RESTORE);
	}

	//リストア中か
	public override bool IsRestore()
	{
		return mRestoreNow;	
	}

	//リストア処理完了か。
	public override bool IsRestoreEnd()
	{
		return mIsRestoreEnd;
	}


	public override bool RestoreSuccess()
	{
		// Reports only whether the inventory query succeeded, not whether any item was restored.
		return mIsProductList;
	}

	public override bool IsBuyEnd()
	{
		// Turns true when the buy reaches a final result; it stays false while a consume or
		// receipt check is still pending.
		return mIsEnd;
	}

	
	public override PaymentResult GetPaymentResult()
	{
		return mPayRes;
	}
	
	
	public override int GetItemListNum()
	{
		// Counts every slot, including trailing slots left default when a listed product had no
		// SKU.
		return mItemData.Length;
	}
	

	
	public override SPaymentData GetItemDat(string productId)
	{
		for(int i = 0; i < mItemData.Length; i++)
		{
			if(mItemData[i].productid == productId)
			{
				return mItemData[i];	
			}	
			
		}
		
		// A miss returns an entry with an empty productid instead of null.
		return new SPaymentData() {productid = string.Empty};
		
	}
	
	public override string GetReceiptJson()
	{
		string json = string.Empty;
		// Empty when no purchase has been seen; otherwise the purchase fields, with purchaseState
		// written as its name, e.g. Purchased.
		if(mGooglePurchase != null)
			json = JsonMapper.ToJson (new SPurchaseLocal(){packageName = mGooglePurchase.packageName, orderId = mGooglePurchase.orderId, 
				productId = mGooglePurchase.productId, developerPayload = mGooglePurchase.developerPayload,type = mGooglePurchase.type,
				purchaseTime = mGooglePurchase.purchaseTime, purchaseState = Enum.GetName (typeof(GooglePurchase.GooglePurchaseState), mGooglePurchase.purchaseState),   
				purchaseToken = mGooglePurchase.purchaseToken, signature = mGooglePurchase.signature, originalJson = mGooglePurchase.originalJson});
		
		return json;
	}
	

	
	public override void Exe()
	{

		//最低一度通ってないと、復帰しない
		
		if(recieapt_st == true)
		{
			recieapt_st = false;
			DebugLog("state : " + mState);	
		}
		

		// restoreExe runs before the main machine, so a restore step and a receipt check can both
		// advance in the same frame.
		restoreExe();
		
		switch(mState)
		{
			
		case 0: break;
		case 1: 
			
			break;
			
		case 2:
			// Reached from the inventory callback after startPurchase was sent.
			startPurchaseSeq();
			break;
			
			
		case 10:
			if(reflg == false)
			{
				DebugLog("recieptRoutine");
				reflg = true;
			}
			recieptSeq();
			break;		
			
		}

		
	}
	
	bool reflg = false;
	
	//スタートパーチェスシーケンス
	private void startPurchaseSeq()
	{
		// Nothing happens until startPurchaseExe returns true; until then the state stays 2.
		if(startPurchaseExe())
		{
			
			//レシート開始要求が通ってたSuccessの時
			if(StartResultCode == PaymentInterface.StartResult.SUCCESS)
			{
				DebugLog("startpurchase success");
				
				// The transaction ID from the start response is saved in mBackUp before the store
				// dialog opens, so an interrupted purchase can be matched on restore; if saving
				// fails the buy ends as FAILED and purchaseProduct is not called.
				if(mBackUp.SaveReceipt(this.TransactionID, mNowItem.productid, string.Empty)==true)
				{
					
					// In result debug mode the store is skipped and ResultDebugCode becomes the
					// result.
					if(ResultDebugMode == false)
					{
						// mState becomes 3, which Exe ignores; the buy continues in
						// purchaseSucceededEvent or purchaseFailedEvent.
						mState++;
						DebugLog(mBackUp.ResultString());
						GoogleIAB.purchaseProduct(mNowItem.productid);
					}
					else
					{
						SetPayResult((PaymentResult)ResultDebugCode);
						stopIndicator(IndicateType.NONE);
						mIsEnd = true;
						mState = 0;
					}
				}
				else
				{
					DebugLog("but backup error");
					SetPayResult(PaymentResult.FAILED);
					stopIndicator(IndicateType.NONE);
					mIsEnd = true;
					mState = 0;
				}
			}
			else
			{
				
				DebugLog("StartPurchase Failed");
				SetPayResult(startResultError(StartResultCode));
				
				stopIndicator(IndicateType.NONE);
				mIsEnd = true;
				mState = 0;
				
			}  
			
		}
		
	}
	
	//レシート検証シーケンス
	private void recieptSeq()
	{
		if(recieptRoutine() == true)
		{
			mState = 0;
			
			// During a restore the check does not end the buy; a failed check sets
			// mRestoreConsumeEnd so restoreExe leaves state 2, while a passed consumable waits for
			// the consume callback to set it.
			if(this.mRestoreNow == true)
			{
				mIsEnd = false;
				if(mPayRes != PaymentResult.SUCCESS)
				{
					mRestoreConsumeEnd = true;
				}
			}

			if(mIsEnd == true)stopIndicator(IndicateType.NONE);
		}
		
	}

	//リストア専用のシーケンス
	private void restoreExe()
	{
		if(this.mRestoreNow == false)return;

		switch(this.mRestoreState)
		{

		case 1: //リストア中のpurchaseListを精査する(Main)
			
			GooglePurchase item = this.mPurchaseList[this.mRestoreIndex];
			// A consumable needs a backup entry: with no transaction ID it is skipped; otherwise
			// its receipt is checked again, or with no receipt URL it is consumed directly, and
			// state 2 waits for either to finish.
			if(getPaymentItem(item.productId).consume == true)
			{
				if(item.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					DebugLog(item.ToString());
					mRestoreConsumeEnd = false;
					mNowItem = getPaymentItem(item.productId);
					mGooglePurchase = item;
					
					PaymentBackUp.Data data = mBackUp.GetData(item.productId, this.GetReceiptJson());
					DebugLog(data.ToString());
					if(data.mTransactionID == string.Empty)
					{
						mRestoreConsumeEnd = true;
					}
					else
					{
						this.TransactionID = data.mTransactionID;
						
						DebugLog("product id : " + item.productId);
						DebugLog("Restore Transaction : " + this.TransactionID);
						
						if(this.verifyReceptMove(item) == false)
						{
							GoogleIAB.consumeProduct(item.productId);	
						}
					}

					mRestoreState++;
					DebugLog("Restore State : " + mRestoreState);
				}	
			}
			else
			{
				// A non-consumable is reported at once when no receipt URL is set; with one, the
				// receipt check decides the result.
				if(item.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{

					DebugLog("Restore No Consume");
					if(this.verifyReceptMove(item) == false)
					{
						if(mRestoreDelegate != null)mRestoreDelegate(getPaymentItem(item.productId));
						this.mRestoreList.Add(getPaymentItem(item.productId));
					}

					mRestoreState = 10;					
				}
			}

			break;			
		
		case 2:
			// Set by the consume callbacks, by recieptSeq after a failed check, or above when no
			// backup entry exists.
			if(this.mRestoreConsumeEnd == true)
			{
				mRestoreState = 10;	
			}
			break;

		case 10:
			

			
			mRestoreIndex++;
			// Example: with 3 purchases, indexes 1 and 2 go back to state 1, and reaching 3 ends
			// the restore and stops the indicator.
			if(mRestoreIndex >= mPurchaseList.Count)
			{
				DebugLog(" Restore End ");
				DebugLog(mBackUp.ToString(true));

				mIsRestoreEnd  = true;
				mRestoreNow = false;
				mRestoreState = 0;
				
				stopIndicator(IndicateType.NONE);
			}
			else
			{
				mRestoreState = 1;
			}
			break;
		}

	}

	//チェック無しで、商品の登録
	private void setItemData(ref SPaymentData data, GoogleSkuInfo info, bool consume)
	{
		data.productid = info.productId;
		data.consume = consume;
		
		data.itemname = info.title;
		data.description = info.description;
		data.price = info.price;
		
		System.Text.RegularExpressions.Regex regex
			= new System.Text.RegularExpressions.Regex(@"[^0-9.]");
		
		// Keeps only digits and dots from the store price, e.g. "$1,200.50" becomes "1200.50" and
		// 1200.5; a price with no digits leaves a string float.Parse cannot read, and it throws.
		data.price_value = float.Parse(regex.Replace(info.price, string.Empty));
	}
	
	public override void SetCallback()
	{
		// Pair with DelCallback; subscribing twice would run each handler twice per event.
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	public override void DelCallback()
	{
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	void billingSupportedEvent()
	{
        DebugLog("billingSupportedEvent");
		mIsPayment = true;
	}
	
	void billingNotSupportedEvent( string error )
	{
        DebugLog("billingNotSupportedEvent");
        DebugLog(error);
		mIsPayment = false;
	}
	
	
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
        DebugLog("queryInventorySuccee");
		// Buy path: the item table is left as it is.
		if(mIsBuySeq)
		{
			bool isNext = false;
			
			if(purchases.Count > 0 && skus.Count > 0)
			{
				// An existing purchase of the same product is treated as pending and replayed
				// through purchaseSucceededEvent instead of buying again.
				GooglePurchase purchase = PenddingItem(mNowItem.productid, purchases);
				if(purchase != null)
				{
					mIsBuyRestore = true;
					purchaseSucceededEvent(purchase);
					
					isNext = true;
				}
			}
				
			//Penddingが見つからかった場合
			if(isNext == false)
			{
				if(startUrl != string.Empty)
				{
					startPurchase(startUrl, startPost, startFunc);
					
					mState = 2;//スタートパーチェスまで
				}
				else
				{
					GoogleIAB.purchaseProduct(mNowItem.productid);
				}
			}
			
			return;
		}
		// Non-buy path, used for both product listing and restore.
		mPurchaseList = purchases; 
		mItemData = new SPaymentData[mProductTbl.Length];
		
		//ここで商品を判定する検出します。
		int product_counter = 0;
		// Only products with a SKU are written, packed from slot 0, e.g. for A, B, C with no SKU
		// for B the slots hold A, C and a default entry.
		for(int i = 0; i < mProductTbl.Length; i++)
		{
			GoogleSkuInfo sku = skuSearch(skus, mProductTbl[i]);
			if(sku == null)continue;
			
			mItemData[product_counter] = new SPaymentData();
			setItemData(ref mItemData[product_counter], sku, mConsumeTbl[i]);	
			
			DebugLog("name: " + sku.title);
			DebugLog("desc: " + sku.description);
			
			product_counter++;
		}
		
		//取得出来なかった商品が存在していたらバックアップから消す。
		if(mRestoreNow == true)RestoreRefresh();
		
		
		// With no owned purchases a restore ends here, so restoreExe never runs.
		if(mRestoreNow == true && mPurchaseList.Count > 0)
		{
			DebugLog("Restore Num : " + mPurchaseList.Count);
			this.mRestoreIndex = 0;

			this.mRestoreState = 1;

		}
		else
		{
			DebugLog(" Restore None ");
			if(mRestoreNow == true)
			{
				mIsRestoreEnd = true;
			}
			mRestoreNow = false;
			stopIndicator(IndicateType.NONE);
		}
		
		// Also set on restore, so RestoreSuccess and ProductListSuccess both read it.
		mIsProductList = true;
		mIsProductListEnd = true;
	}
	
	void queryInventoryFailedEvent( string error )
	{
        stopIndicator(IndicateType.NONE);

        DebugLog(error);
		
		// Ends whichever query was waiting: both the list and restore end flags turn true without
		// success.
		mIsProductList = false;
		mIsProductListEnd = true;
		mIsRestoreEnd  = true;
	}

	
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
        DebugLog("purchaseSucceededEvent");
		mIsEnd = false;

        // Without a receipt URL, a consumable is consumed and the consume callback finishes the
        // buy, while a non-consumable succeeds here; with one, the receipt check in Exe decides.
        if ( false == verifyReceptMove(purchase) )
        {
			if(mNowItem.consume == true)
			{
            	GoogleIAB.consumeProduct(purchase.productId);	
			}
			else
			{
				stopIndicator(IndicateType.NONE);
				mIsEnd = true;
				SetPayResult(PaymentResult.SUCCESS);
			}

		}
        else if(mIsBuyRestore == false)
        {
             stopIndicator(IndicateType.NONE);

            startIndicator(IndicateType.RECEIPT);
        }
			
		
	}
	
	bool verifyReceptMove(GooglePurchase purchase)
	{
		bool reciept = false;
		// Returns false when no receipt URL is set, leaving the caller to finish; otherwise it
		// saves the receipt JSON under TransactionID, flags a DOUBT backup error if that fails,
		// and starts the check, which sets mState to 10.
		if(ReceiptURL != string.Empty)
		{
			mGooglePurchase = purchase;
			if(mBackUp.UpdateReceipt(this.TransactionID, purchase.productId, this.GetReceiptJson()) == false)
			{
				SetBackupError(BackUpErrorCode.DOUBT);
			}
			DebugLog(mBackUp.ResultString());
			//組み込んであるレシートのAPIにデータを送る           
			startcheckReceipt( ReceiptURL );    
			
			reciept = true;
		}	
		
		return reciept;
	}
	
	void purchaseFailedEvent( string error, int response )
	{
        DebugLog("purchaseFailedEvent");
		if(IsDebugLog())
		{
			DebugLog(mBackUp.ToString(true));
			DebugLog(error);
		}
		
		stopIndicator(IndicateType.NONE);
		
		mIsEnd = true;
		// Every store failure is reported as CANCEL, whatever the response code.
		SetPayResult(PaymentResult.CANCEL);
	}
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
        DebugLog("consumePurchaseSucceededEvent");
		mGooglePurchase = purchase;
		DebugLog(mGooglePurchase.originalJson);
		
		if(mIsBuyRestore == true)
		{
			SetPayResult(PaymentResult.RESTORE);
		}
		else
		{
			SetPayResult(PaymentResult.SUCCESS);
		}
		
		//リストアシーケンスが立っている場合
		if(mRestoreNow == true)
		{
			if(mRestoreDelegate != null)mRestoreDelegate(getPaymentItem(purchase.productId));
			this.mRestoreList.Add(getPaymentItem(purchase.productId));
			mRestoreConsumeEnd = true;
		}else{
			stopIndicator(IndicateType.NONE);
			//いつかは通るレシートルートを、
			mIsEnd = true;
		}
		// The backup entry goes only after a successful consume; a failed consume keeps it for a
		// later restore.
		mBackUp.Delete(this.TransactionID);
		DebugLog(mBackUp.ResultString());
	}
	
	void consumePurchaseFailedEvent( string error )
	{
        DebugLog("consumePurchaseFailedEvent");
		DebugLog (error);
		
		SetPayResult(PaymentResult.FAILED);
		
		//リストアシーケンスが立っている場合
		if(mRestoreNow == true)
		{
			// Lets restoreExe leave state 2 even though this item was not consumed.
			mRestoreConsumeEnd = true;
		}else{
			stopIndicator(IndicateType.NONE);
			//いつかは通るレシートルートを、
			mIsEnd = true;
		}
		
	} 

    GoogleSkuInfo skuSearch( List<GoogleSkuInfo> skus, string product_id )
    {
        // Returns the first SKU with the ID, or null.
        GoogleSkuInfo info = null;

        for(int i = 0; i < skus.Count; i++)
        {
            if(skus[i].productId == product_id)
            {
                info = skus[i];
                break;
            }
        }

        return info;

    }
	
	

	
	//プロダクト探す(productTblと同じIndex)
	private int getProductIndex(string product_id)
	{
		// Stays -1 when the ID is not in mProductTbl.
		int index = -1;
		
		for(int i = 0; i < mProductTbl.Length; i++)
		{
			if(mProductTbl[i] == product_id)
			{
				index = i;
				break;
			}
		}
		return index;
	}
	
	private void startcheckReceipt(string url)
	{
		// Form fields: PlatformID, TID, Data with the purchase's original JSON, and Option as a
		// JSON object holding only the signature.
		WWWForm post = new WWWForm();
		post.AddField ("PlatformID", (int)(PaymentInterface.PlatformID.ANDROID));
		post.AddField("TID", TransactionID);
		DebugLog("TID : " + TransactionID);
		string receiptjson = this.mGooglePurchase.originalJson;
		
		StringBuilder stringBuilder = new StringBuilder();
		JsonWriter writer = new JsonWriter( stringBuilder);
		writer.WriteObjectStart();
		writer.WritePropertyName ("signature");
		writer.Write (this.mGooglePurchase.signature);
		writer.WriteObjectEnd(); 
		
		string receipt_option = stringBuilder.ToString ();
		
		//普通に送る
		DebugLog (receiptjson);
		DebugLog (receipt_option);
		
		post.AddField("Data", receiptjson);
		post.AddField("Option", receipt_option);


		// Gives the debug hook the form by ref at the ANDROID_RECEIPT timing, before the request
		// is created.
		postDebugCode(PaymentInterface.EDebugPostTiming.ANDROID_RECEIPT, ref post);

		DebugLog("Verify Receipt");
		
		recieptWWW = new PaymentWWW(url, post);
		
		reflg = false;
		recieapt_st = true;
		// Exe now polls recieptSeq each frame until the request ends.
		mState = 10;
		
	}
	
	PaymentWWW recieptWWW = null;
	
	//レシートの通信は、RecieptWWWにまかせる
	private bool recieptRoutine()
	{
		bool end_flg = false;
		// Advances the request; Exe calls this every frame while mState is 10.
		recieptWWW.Update();		
		
		if(recieptWWW.IsEnd() == true)
		{
			DebugLog("reciept is end");
			
			// Any end of the request ends the buy by default; only a passed check of a consumable
			// sets mIsEnd back to false to wait for the consume.
			mState = 0;
			mIsEnd = true;
			end_flg = true;
			
			if(recieptWWW.IsError() == true)
			{
				DebugLog(recieptWWW.Error());
				SetPayResult(PaymentResult.DIFFICULT);
			}
			else if(recieptWWW.IsTimeOut() == true)
			{
				SetPayResult(PaymentResult.TIMEOUT);
				recieptWWW = null;
			}
			else
			{
				try
				{
					SetPayResult(PaymentResult.SUCCESS);
					this.ReceiptResult = recieptWWW.GetText();
					JsonData data = JsonMapper.ToObject(this.ReceiptResult);  
					
					if(data != null)
					{
						// The server's result code, mapped by statusCodeProc, replaces the SUCCESS
						// set above.
						mPayRes = statusCodeProc((int)data["result"]);
							
						if(mPayRes == PaymentResult.SUCCESS)
						{
							if(mNowItem.consume == true)
							{
								GoogleIAB.consumeProduct(mGooglePurchase.productId);	
								mIsEnd = false;
								//いつかは通るレシートルートを、
								
							}
							else
							{
								// A non-consumable finishes here, so its backup entry is removed
								// now.
								mBackUp.Delete(this.TransactionID);
							}
						
						}
						else
						{
							SetBackupError(BackUpErrorCode.DIFFICULT);
						}
					}
					else
					{
						DebugLog("PurchaseFailed");
						SetBackupError(BackUpErrorCode.DIFFICULT);
						SetPayResult(PaymentResult.FAILED);
						stopIndicator(IndicateType.NONE);
					}
					
					
				}
				catch(JsonException)
				{
					
					// Malformed response text ends the buy as FAILED with a DIFFICULT backup
					// error.
					SetPayResult(PaymentResult.FAILED);
					SetBackupError(BackUpErrorCode.DIFFICULT);
					stopIndicator(IndicateType.NONE);
					
					mState = 0;
				}
				
				
			}

		}
		
		return end_flg;
	}
  
	//以下、リストアに関する細かいルーチン
	//リストア時に、リストアしたものはバックアップから検索し、
	//リストアされなかったものはバックアップから消す
	//整合性を取る為のルーチンです。(AndroidPayment.exe参照）
	private void RestoreRefresh()
	{
		// Entries are collected first and deleted afterwards, so deleting does not shift the
		// indexes of the loop over mBackUp.
		List<PaymentBackUp.Data> backup_remove = new List<PaymentBackUp.Data>();

		for(int i = 0; i < mBackUp.GetBackUpNum(); i++)
		{
			//バックアップデータをとって来る
			PaymentBackUp.Data data = mBackUp.GetData(i);
			
			bool remove_come = true;
			
			// A backup entry survives if any owned purchase has its product ID.
			for(int j = 0; j < this.mPurchaseList.Count; j++)
			{
				GooglePurchase purchase = mPurchaseList[j];
				if(data.mProductID == purchase.productId)
				{remove_come = false;}
			}
			if(remove_come == true)
			{
				backup_remove.Add(data);
			}
		}
				
		
		//不整合データを排除するフェイズ
		for(int i = 0; i < backup_remove.Count; i++)
		{
			//削除
			mBackUp.Delete(backup_remove[i].mTransactionID);
			DebugLog(mBackUp.ResultString());
		}
		
		//ほぼ、デバック
		if(IsDebugLog())
		{
			DebugLog(mBackUp.ToString(true));
		}
		
	}

	
	private SPaymentData getPaymentItem(string product)
	{
		// Falls back to the first item when the product is not listed, so mItemData must hold at
		// least one entry.
		SPaymentData paymentitem = mItemData[0];
		
		for(int i = 0; i < mItemData.Length; i++)
		{
			if(mItemData[i].productid == product)
			{
				paymentitem = mItemData[i];
				break;
			}	
		}
		return paymentitem;	
	}
	
	private GooglePurchase PenddingItem(string productid, List<GooglePurchase> purchases)
	{
		// Returns the first purchase with the product ID whatever its purchase state, or null.
		GooglePurchase res_item = null;
		
		DebugLog(productid);
		//どっちにしろ、復帰時には合致が必要、Penddingを判別する
		//購入済みと同時に、購買決済済みの中にあるか、あったらそれはペンディング扱いとして処理
		for(int i = 0; i < purchases.Count; i++)
		{
			//purchaseはPurchaseされていなくても、配列の中にはいっているみたいだからね。
			if(productid == purchases[i].productId)
			{
				DebugLog("restore item : " + productid);
				res_item = purchases[i];
				break;
			}
		}
		
		return res_item;
	}

	//プル
	private GooglePurchase PenddingItem(string productid)
	{
		// Searches the owned purchases from the latest non-buy inventory query.
		GooglePurchase purchase = PenddingItem(productid, this.mPurchaseList);
		return purchase;	
	}
	
	public override void RefleshTransaction()
	{
		// Consumes every owned purchase from the last inventory result, with no receipt check and
		// no backup update.
		for(int i = 0; i < mPurchaseList.Count; i++)
		{
			Debug.Log(mPurchaseList[i].ToString());
			GoogleIAB.consumeProduct(mPurchaseList[i].productId);	
			
		}
	}
}
