/*
 * Keeps a list of purchase records (transaction ID, product ID, receipt) in PlayerPrefs so they
 * survive restarts until deleted. The count is stored under "PlaymentNum" and record i under
 * "itemT"+i, "itemP"+i and "itemR"+i. save encodes the receipt from UTF-8 to Base64 and load
 * decodes it. SaveReceipt, UpdateReceipt and SaveVerify call load first, so the stored copy
 * replaces the in-memory list; SaveReceipt and UpdateReceipt then change it and call save, which
 * rewrites every record and flushes. Steps write to a shared text log that ResultString returns;
 * some methods reset it at entry and GetData overwrites it on a hit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public class PaymentBackUp
{
    /// <summary>
    /// One stored purchase record. When nothing matches, the lookup methods return one whose
    /// transaction ID is string.Empty, and SaveReceipt tests that field.
    /// </summary>
    public struct Data
    {
        public string mTransactionID;   //TransactionID
        public string mProductID;   // ProductID
        public string mReceiptJson; // ReceiptData

		/// <summary>
		/// Leaves the receipt empty; the lookups build their not-found result with this
		/// constructor.
		/// </summary>
		public Data( string transaction_id, string product_id )
		{
			mTransactionID = transaction_id;
			mProductID = product_id;
			mReceiptJson = string.Empty;
		}

        public override string ToString()
        {
            return "TransactionID : " + mTransactionID + System.Environment.NewLine +
                "ProductionID : " + mProductID + System.Environment.NewLine +
                "Receipt : " + mReceiptJson + System.Environment.NewLine;
        }
    };

    /// <summary>
    /// Count as of the last load, add or delete; GetBackUpNum reports this value and does not read
    /// PlayerPrefs again.
    /// </summary>
    protected int mBackupNum;
    protected List<Data> mList;
    /// <summary>
    /// Diagnostic text built by load, save and the public methods. SaveReceipt, UpdateReceipt and
    /// Delete reset it at entry, and a GetData hit replaces it outright.
    /// </summary>
    protected string mResultLog = string.Empty;

    /// <summary>
    /// Reads any records already stored, so a new instance starts with the saved list; a failed
    /// load is only logged.
    /// </summary>
    public PaymentBackUp()
    {
        mBackupNum = 0;
        mList = new List<Data>();
        load();
    }

    public int GetBackUpNum()
    {
        return mBackupNum;
    }

    //pragma mark - 保存
    public bool SaveVerify()
    {
        // Reloads the stored list and writes it straight back, which checks that PlayerPrefs can
        // be read and written; startPurchase calls it before any request. Returns false if either
        // step throws.
        if (!load())
        {
            return false;
        }
        if (!save())
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Adds a record unless an identical one is stored. It returns true without storing anything
    /// when the transaction ID is empty. It returns false if load fails or the same transaction,
    /// product and receipt triple is already stored; otherwise it returns save's result. A record
    /// with the same transaction ID but a different receipt is appended as a second entry, whereas
    /// UpdateReceipt replaces it.
    /// </summary>
    public bool SaveReceipt(string transaction_id, string product_id, string receipt_json)
    {
        mResultLog = string.Empty;

        if (transaction_id == string.Empty)  // v2.1.6以前からの修正対応
        {
            return true;  
        }
        if (!load())
        {
            return false;
        }

        // Exact match on all three fields; any difference in the receipt text counts as a new
        // record.
        Data check_data = GetData(transaction_id, product_id, receipt_json);

        // A hit always carries the non-empty transaction_id passed in, while the miss value has an
        // empty one.
        if (check_data.mTransactionID != string.Empty)
        {
            // すでに登録済み
            return false;
        }

        Data data = new Data();
        data.mTransactionID = transaction_id;
        data.mProductID = product_id;
        data.mReceiptJson = receipt_json;

        mResultLog += "SaveReceipt...";
     	mResultLog += "transaction_id : " + transaction_id + "\n";	
     	mResultLog += "product_id : " + product_id + "\n";	
     	mResultLog += "receipt_json : " + receipt_json + "\n";	   	   
        mList.Add( data );
        // Updated before save so GetBackUpNum reflects the add even if save then fails.
        mBackupNum = mList.Count;
        return save();
    }

    /// <summary>
    /// Insert-or-replace keyed on transaction ID alone. The first stored record with that ID is
    /// replaced whole, product and receipt included; otherwise a new record is appended. The result
    /// is save's result. An empty ID returns true with no change, and a load failure returns false
    /// before the list changes.
    /// </summary>
    public bool UpdateReceipt(string transaction_id, string product_id, string receipt_json)
    {
        mResultLog = string.Empty;

        if (transaction_id == string.Empty)   // v2.1.6以前からの修正対応
        {
            return true;  
        }
        if (!load())
        {
            return false;
        }

        bool update_flg = false;
        for (int i = 0; i < mList.Count; i++)
        {
            if (mList[i].mTransactionID == transaction_id)
            {
                Data data = new Data();
                data.mTransactionID = transaction_id;
                data.mProductID = product_id;
                data.mReceiptJson = receipt_json;
                // Data is a struct, so the list slot must be reassigned; setting a field through
                // mList[i] would not compile.
                mList[i] = data;

                update_flg = true;
                break;
            }
        }
        if (!update_flg)
        {
            Data data = new Data();
            data.mTransactionID = transaction_id;
            data.mProductID = product_id;
            data.mReceiptJson = receipt_json;
            mList.Add(data);
            // Only an append changes the count; a replacement leaves it as loaded.
            mBackupNum = mList.Count;
        }

        mResultLog += "UpdateReceipt...";
     	mResultLog += "transaction_id : " + transaction_id + "\n";	
     	mResultLog += "product_id : " + product_id + "\n";	
     	// Receipts longer than 40 characters appear in the log as their first 40 characters only.
     	mResultLog += "receipt_json : " + (receipt_json.Length > 40 ? receipt_json.Substring(0, 40) : receipt_json) + "\n";			   	
     	   
        return save();
    }

    /// <summary>
    /// Indexes straight into the list. The valid range is 0 to GetBackUpNum()-1; outside it, List
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public Data GetData(int index)
    {
        return mList[index];
    }

    /// <summary>
    /// Matches on receipt text first, whatever the product. If no receipt matches, it falls back to
    /// the first record with the product ID, so that result may carry a different receipt. A total
    /// miss returns the empty Data.
    /// </summary>
    public Data GetData( string product_id, string receipt_json )
    {
        Data data = new Data( string.Empty, string.Empty );

        for (int i = 0; i < mList.Count; i++)
        {
            if (mList[i].mReceiptJson == receipt_json)
            {
                mResultLog = "GetData OK";
                mResultLog += " transaction_id : " + mList[i].mTransactionID + "\n";
                mResultLog += " product_id : " + mList[i].mProductID + "\n";
                mResultLog += " receipt_json : " + mList[i].mReceiptJson + "\n";
                data = mList[i];
                return data;
            }
        }

		data = GetData( product_id );
        return data;
    }

    /// <summary>
    /// All three fields must match. Returns the first such record, or the empty Data if none
    /// matches.
    /// </summary>
    public Data GetData(string trnsaction_id, string product_id, string receipt_json)
    {
        Data data = new Data(string.Empty, string.Empty);

        for (int i = 0; i < mList.Count; i++)
        {
            if (mList[i].mTransactionID != trnsaction_id)
            {
                continue;
            }
            if (mList[i].mProductID != product_id)
            {
                continue;
            }
            if (mList[i].mReceiptJson == receipt_json)
            {
                mResultLog = "GetData OK";
                mResultLog += " transaction_id : " + mList[i].mTransactionID + "\n";
                mResultLog += " product_id : " + mList[i].mProductID + "\n";
                data = mList[i];
                return data;
            }
            
        }

        return data;
    }

	/// <summary>
	/// Returns the first record with this product ID; later records with the same product are never
	/// returned.
	/// </summary>
	public Data GetData(string product_id)
	{
		Data data = new Data(string.Empty, string.Empty);
		
		for (int i = 0; i < mList.Count; i++)
		{
			if (mList[i].mProductID == product_id)
			{
				mResultLog = "GetData OK";
				mResultLog += " transaction_id : " + mList[i].mTransactionID + "\n";
				mResultLog += " product_id : " + mList[i].mProductID + "\n";
				mResultLog += " receipt_json : " + mList[i].mReceiptJson + "\n";
				data = mList[i];
				break;
			}
		}
		
		return data;
	}

    /// <summary>
    /// The loop has no break, so with duplicate transaction IDs the last match wins; Delete and
    /// UpdateReceipt act on the first.
    /// </summary>
    public Data GetTransactionData( string transaction_id )
    {
        Data data = new Data( string.Empty, string.Empty );
        for( int i = 0; i < mList.Count; i++ )
        {
            if( mList[i].mTransactionID == transaction_id )
            {
                data = mList[i];
            }
        }

        return data;
    }

    /// <summary>
    /// Works on the in-memory list without reloading first. Removes the first record with the ID
    /// and saves; if none matches, it returns false and does not save.
    /// </summary>
    public bool Delete( string transaction_id )
    {
        mResultLog = "Call Delete";

        bool del_flg = false;
        for( int i = 0; i < mList.Count; i++ )
        {
            if( mList[i].mTransactionID == transaction_id )
            {
                mResultLog += "Delete : " + transaction_id + "\n";
                // Remove compares structs field by field, and every earlier record has a different
                // ID, so this removes element i itself.
                mList.Remove( mList[i] );
                del_flg = true;
                break;
            }
        }

        if( !del_flg )
        {
            mResultLog += "No delete item : " + transaction_id + "\n";
            return false;
        }
        
        // save writes only the new, shorter count. The keys at the old last index stay in
        // PlayerPrefs, but load never reads past PlaymentNum.
        mBackupNum = mList.Count;
        return save();
    }

    //  pragma mark - ロード/セーブ
    protected bool load()
    {
        // Rebuilds mList from PlayerPrefs and discards in-memory changes that were not saved; the
        // log is appended to, not reset. A missing count reads as 0, which gives an empty list. A
        // stored receipt that is not valid Base64 makes decodeRec throw; the records read so far
        // stay in mList and load returns false.
        bool ret = true;

        try
        {
            mList = new List<Data>();

            mResultLog += "Load...\n";

            // Set before the loop, so it keeps the stored count even if the loop stops early on an
            // exception.
            mBackupNum = PlayerPrefs.GetInt("PlaymentNum", 0);
            mResultLog += "num : " + mBackupNum + "\n";
            for (int i = 0; i < mBackupNum; i++)
            {
                Data load_data = new Data();
                load_data.mTransactionID = PlayerPrefs.GetString("itemT" + i);
                load_data.mProductID = PlayerPrefs.GetString("itemP" + i);
                load_data.mReceiptJson = PlayerPrefs.GetString("itemR" + i);
                load_data.mReceiptJson = decodeRec(load_data.mReceiptJson);

                mResultLog += "itemT" + i + " : " + load_data.mTransactionID + "\n";
                mResultLog += "itemP" + i + " : " + load_data.mProductID + "\n";
                mResultLog += "itemR" + i + " : " + load_data.mReceiptJson + "\n";

                mList.Add(load_data);
            }

            mResultLog += "Load End\n";
        }
        catch( Exception e )
        {
            mResultLog += "Load error : " + e + "\n";
            Debug.Log( e );
            ret = false;
        }
        return ret;
    }
    
    protected bool save()
    {
        // Writes mList.Count and the records at indices 0 to Count-1 in list order, so a removal
        // shifts later records down one index. PlayerPrefs.Save then flushes to disk. Returns
        // false if anything throws.
        bool ret = true;

        try
        {
            mResultLog += "Save...\n";

            PlayerPrefs.SetInt("PlaymentNum", mList.Count);
            mResultLog += "num : " + mList.Count + "\n";
            for (int i = 0; i < mList.Count; i++)
            {
                PlayerPrefs.SetString("itemT" + i, mList[i].mTransactionID);
                PlayerPrefs.SetString("itemP" + i, mList[i].mProductID);
                PlayerPrefs.SetString("itemR" + i, encodeRec(mList[i].mReceiptJson));

                mResultLog += "itemT" + i + " : " + mList[i].mTransactionID + "\n";
                mResultLog += "itemP" + i + " : " + mList[i].mProductID + "\n";
                mResultLog += "itemR" + i + " : " + mList[i].mReceiptJson + "\n";
            }

            PlayerPrefs.Save();
            // Reads the count back after the flush, so the log shows the stored value.
            mResultLog += "paymennum : " + PlayerPrefs.GetInt("PlaymentNum", 0) + "\n";
            mResultLog += "Save End\n";
        }
        catch (Exception e)
        {
            mResultLog += "Save error : " + e + "\n";

            Debug.Log( e );
            ret = false;
        }
        return ret;
    }

    //エンコード(BASE64)
    protected string encodeRec( string receipt_json )
    {
        // Stores receipts as UTF-8 bytes in Base64; for example, "abc" becomes "YWJj". decodeRec
        // reverses this.
        Encoding enc = Encoding.GetEncoding("UTF-8");
        return Convert.ToBase64String(enc.GetBytes(receipt_json));
    }

    //デコード(BASE64)
    protected string decodeRec( string data )
    {
        // Throws FormatException on text that is not valid Base64; load catches it.
        Encoding enc = Encoding.GetEncoding("UTF-8");
        return enc.GetString(Convert.FromBase64String(data));
    }
    
    //  pragma mark - メッセージ
    public string ResultString()
    {
        return mResultLog;
    }

    /// <summary>
    /// By default this reloads from PlayerPrefs first, replacing the in-memory list; pass false to
    /// print the current list without that side effect.
    /// </summary>
    public string ToString( bool loadflg = true )
    {
        string output = string.Empty;

        if( loadflg )
        {
            load();
        }

        output = "num : " + mList.Count + "\n";
        for (int i = 0; i < mList.Count; i++) 
        {
            output += "Item " + i + "\n";
            output += "  TransactionID : " + mList[i].mTransactionID + "\n";
            output += "  ProductionID : " + mList[i].mProductID + "\n";
            output += "  Receipt : " + mList[i].mReceiptJson + "\n";
        }

        return output;
    }

    //  pragma mark - 削除
    public void DeleteBackUp()
    {
        // Deletes the count key and the record keys for each index of the in-memory list, then
        // empties the list without calling save. The next load finds no count and yields an empty
        // list.
        PlayerPrefs.DeleteKey("PlaymentNum");
        for (int i = 0; i < mList.Count; i++)
        {
            PlayerPrefs.DeleteKey("itemT" + i);
            PlayerPrefs.DeleteKey("itemP" + i);
            PlayerPrefs.DeleteKey("itemR" + i);
        }
        mBackupNum = 0;
        mList.Clear();
    }
}
