/*
 * Keeps shop state in static fields on a persistent singleton: purchase timestamps for three item
 * slots and three monster slots, the moment the special lineup was drawn, and the three drawn
 * monster IDs. Update builds the coin list once, after PaymentManager reports product-list
 * success, from five product IDs. CreateMonster rebuilds the special list through CreateData. On a
 * new calendar day it draws three monsters by weighted rarity; on the same day it reloads the
 * stored IDs. It then appends a priced Monster entry per monster, followed by the Maelstrom, x2
 * and x3 items. GetTimeStamp maps slots 1 to 6 onto the static stamps, which
 * ShopListPlateController compares for its four-hour cooldown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Serializable, so Unity's serializer can store its two ints inside another serialized object.
/// </summary>
[System.Serializable]
public class ShopMonster
{
    public int monsterID;
    public int coinNum;
}

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// 今日の日付
    /// </summary>
    public static DateTime DayTime;

    /// <summary>
    ///モンスター抽選のタイムスタンプ
    /// </summary>
    public static DateTime Monster1; 
    /// <summary>
    /// Monster1 to Monster3 are written only by SetMonsterTime and read by _GetTimeStamp as slots 4
    /// to 6.
    /// </summary>
    public static DateTime Monster2; 
    public static DateTime Monster3; 

    /// <summary>
    /// アイテムのタイムスタンプ
    /// </summary>
    public static DateTime Item1; 
    /// <summary>
    /// From the row controller: Item1 is the x2 slot, Item2 the x3 slot and Item3 the Maelstrom
    /// slot, matching TimeStampType 1 to 3.
    /// </summary>
    public static DateTime Item2; 
    public static DateTime Item3; 

    /// <summary>
    /// モンスター抽選のID
    /// </summary>
    public static int MonsterData1;
    /// <summary>
    /// Written by CreateData on a new day and read back on the same day to rebuild the lineup; 0 is
    /// also the default before any draw.
    /// </summary>
    public static int MonsterData2;
    public static int MonsterData3;

    /// <summary>
    /// ショップの内容
    /// </summary>
    public struct Shop
    {
        /// <summary>
        /// Shop is a struct, so items taken from a list are copies; changing one does not change
        /// the list entry unless it is written back.
        /// </summary>
        public int          shopID;                     // ショップID
        public string       name;                       // 名前
        public string       price_txt;                  // 値段のテキスト
        public int          price;                      // 値段
        public string       text;                       // 説明文
        public bool         limit_flag;                 // モンスター抽選の際のフラグ
        public eShopItemType type;                      // ショップアイテムの種類
        public SPaymentData iapdata;                    // 課金の時のみ特別な情報が入る
    }
    /// <summary>
    /// Stays null until Update builds it, so GetCoinShopList can return null before the product
    /// list arrives.
    /// </summary>
    List<Shop> m_CoinShopList;                          // コインショップのリスト
    /// <summary>
    /// Created in Awake and cleared and refilled on every CreateData call.
    /// </summary>
    List<Shop> m_SpcealShopList;                        // スペシャルショップの情報リスト

    /// <summary>
    /// タイムスタンプ
    /// </summary>
    public enum TimeStampType
    {
        /// <summary>
        /// The values run 1 to 6, the same numbers _GetTimeStamp switches on.
        /// </summary>
        TWICE2 = 1,     
        TWICE3,
        MAELSTROM,
        MONSTER1,
        MONSTER2,
        MONSTER3,
    }

    int m_Coin;

    /// <summary>
    /// privateでモンスター抽選を使用してるかどうか
    /// </summary>
    bool m_ShopMonster1;
    bool m_ShopMonster2;
    bool m_ShopMonster3;

    eShopItemType m_Type;

    /// <summary>
    /// 課金アイテムのプロダクトIDのリスト
    /// </summary>
    private string[] paymentItemList = { "buddycoin.coin1", "buddycoin.coin2", "buddycoin.coin3", "buddycoin.coin4", "buddycoin.coin5"};

    public static ShopManager instance = null;
    /// <summary>
    /// AddComponent runs Awake immediately, which sets instance, calls DontDestroyOnLoad and
    /// creates the special list before this method returns.
    /// </summary>
    public static ShopManager Instance()
    {
        if (instance == null)
        {
            var go = new GameObject("ShopManager");
            instance = go.AddComponent<ShopManager>();
        }

        return instance;
    }

    /// <summary>
    /// コインで買えるショップのリストを取得する
    /// </summary>
    /// <returns></returns>
    public List<Shop> GetCoinShopList()
    {
        // These instance methods read from the singleton, not from the object they are called on;
        // an empty list is returned only when no singleton exists.
        if (instance != null)
        {
            return instance.m_CoinShopList;
        }
        return new List<Shop>();
    }

    /// <summary>
    /// スペシャルショップの抽選リストを取得
    /// </summary>
    /// <returns></returns>
    public List<Shop> GetSpecialShopList()
    {
        if (instance != null)
        {
            return instance.m_SpcealShopList;
        }
        return new List<Shop>();
    }

    /// <summary>
    /// 抽選モンスターのIDを取得　戻り値は0だった場合は初期値になってしまうので注意
    /// </summary>
    /// <returns></returns>
    public int ShopMonster()
    {
        if (instance != null)
        {
            // Each call draws a fresh random monster rather than returning one of the three stored
            // IDs.
            return instance.GetRandomMonster().ID;
        }
        return 0;
    }

    /// <summary>
    /// タイムスタンプを登録
    /// </summary>
    /// <param name="index"></param>
    /// <param name="year"></param>
    /// <param name="month"></param>
    /// <param name="day"></param>
    /// <param name="hour"></param>
    /// <param name="min"></param>
    public void SetMonsterTime(int index,int year,int month,int day,int hour,int min)
    {
        // Indices outside 1 to 3 are ignored, and seconds are always stored as zero.
        switch (index)
        {
            case 1:Monster1 = new DateTime(year, month, day, hour, min, 00);break;
            case 2:Monster2 = new DateTime(year, month, day, hour, min, 00);break;
            case 3:Monster3 = new DateTime(year, month, day, hour, min, 00);break;
        }
    }

    public void SetItemTime(int index, int year, int month, int day, int hour, int min)
    {
        switch (index)
        {
            case 1: Item1 = new DateTime(year, month, day, hour, min, 00); break;
            case 2: Item2 = new DateTime(year, month, day, hour, min, 00); break;
            case 3: Item3 = new DateTime(year, month, day, hour, min, 00); break;
        }
    }

    public void CreateMonster()
    {
        if (instance != null)
        {
            instance.CreateData();
        }
    }



    // Use this for initialization
    void Awake () 
    {
        // The first ShopManager survives scene loads; any later one destroys its own GameObject.
        if (instance == null)
        {
            instance = gameObject.GetComponent<ShopManager>();
            DontDestroyOnLoad(gameObject);
            m_SpcealShopList = new List<Shop>();
        }
        else
        {
            Destroy(gameObject);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        // This runs once: after the list exists the null check fails. shopIDs become 1 to 5 from
        // the loop index.
        if (PaymentManager.ProductListSuccess()&&(m_CoinShopList == null))
        {
            m_CoinShopList = new List<Shop>();

            for( int i = 0; i < paymentItemList.Length; ++i )
            {
                SPaymentData dat = IapMng.GetItem(paymentItemList[i]);
                _addCoinShopDummyData(i+1, eShopItemType.Coin, dat.price, (int)dat.price_value, dat.itemname,dat);
            }
        }
    }

    private void _addCoinShopDummyData(int shopID, eShopItemType type, string price_txt , int price , string name, SPaymentData dat )
    {
        Shop item = new Shop();
        // Only the Coin and other non-Monster branches copy dat into iapdata; the Monster branch
        // leaves it at its default.
        if (type == eShopItemType.Coin)
        {
            item.shopID = shopID;
            item.type = eShopItemType.Coin;
            item.price_txt = price_txt;
            item.price = price;
            item.name = name;
            item.text = string.Empty;
            item.iapdata = dat;
        }
        else
        {
            if (eShopItemType.Monster == type)
            {
                item = new Shop();
                item.shopID     = shopID;
                item.type       = eShopItemType.Monster;
                item.price_txt  = price_txt;
                item.price      = price;
                item.name       = name;
                item.text       = string.Empty;
                item.limit_flag = false;
            }
            else
            {
                item.shopID = shopID;
                item.type = type;
                item.price_txt = price_txt;
                item.price = price;
                item.name = name;
                item.text = string.Empty;
                item.iapdata = dat;
            }
        }

        m_CoinShopList.Add(item);

    }

    private void _addSpecialShopDummyData(int shopID, eShopItemType type, int price, string name, string text, SPaymentData dat)
    {
        // price_txt and limit_flag are left at their defaults for special entries.
        Shop s = new Shop();
       
        s.shopID = shopID;  
        s.type = type;      
        s.price = price;       
        s.name = name;         
        s.text = text;      
        s.iapdata = dat;      

        m_SpcealShopList.Add(s);
    }

    /// <summary>
    /// データを作成する
    /// </summary>
    private void CreateData()
    {
        // 配列を作る
        List<MonsterData> monsterList = new List<MonsterData>(3);

        // 日付が狂っているか
        if (DayTime.Date != DateTime.Now.Date)
        {
            // 判定用
            bool get_check = false;
            // Draws of an owned maxed monster so far; past 1000 (when every monster is maxed) a
            // maxed one is kept rather than drawing forever.
            int retry = 0;

            // ３つ作るのでその分ループする
            for (int i = 0; i < 3; ++i)
            {
                // ランダムでモンスターを取得する
                MonsterData moster = GetRandomMonster();

                // デバック
                Debug.Log("名前:" + moster.Name + "レアリティ:" + moster.Rarity + "ID:" + moster.ID);

                // 判定用ブール
                get_check = false;

                // クラフトされたモンスターの確認
                // 判定してるのはクラフトした際にMaxレベルになるとそのモンスターを抽選対象から外すような処理
                if (MonsterStatus.IsGetMonster(new CryptInt(moster.ID)))
                {
                    // A drawn monster is excluded only if it is owned and its level is at least
                    // MaxLV.
                    MonsterStatus.SInfo info = MonsterStatus.GetMonsterInfo(new CryptInt(moster.ID));
                    if (info.Level.val >= moster.MaxLV)
                    {
                        get_check = true;
                    }
                }

                // 判定するのならモンスターを候補のリストに加える
                if (!get_check || retry >= 1000)
                {
                    // retry is not reset between slots, so once 1000 rejections have built up,
                    // every remaining slot takes whatever is drawn. Nothing stops the same monster
                    // from filling two slots.
                    monsterList.Add(moster);
                }
                else // 判定しないのならもう一度やり直す
                {
                    // Decrementing i retries this slot, so exactly three entries always end up in
                    // monsterList.
                    ++retry;
                    --i;
                }
            }

            // IDをセットする
            MonsterData1 = monsterList[0].ID;
            // Indexing 0 to 2 holds here because this branch always yields three entries.
            MonsterData2 = monsterList[1].ID;
            MonsterData3 = monsterList[2].ID;

            // 日時をセットする
            DateTime dat = DateTime.Now;
            // Only the date part of DayTime is compared, so the next draw happens on the first
            // call on a different calendar date; the default DayTime on a first run always
            // differs.
            DayTime = new DateTime(dat.Year, dat.Month, dat.Day, dat.Hour, dat.Minute, 00);   

        
            Debug.Log(DayTime.Hour + "時" + DayTime.Minute + "分");
        }
        else //日付が合ってる場合
        {
            // 判定用
            bool get_check = false;

            // ３つ作るのでその分ループする
            for (int i = 0; i < 3; ++i)
            {
                // Same-day path: the stored IDs are looked up directly, and the result is used
                // without a null check.
                MonsterData monster = null;
                switch (i)
                {
                    case 0: monster = MonsterTbl.Instance.GetData(MonsterData1);break;
                    case 1: monster = MonsterTbl.Instance.GetData(MonsterData2); break;
                    case 2: monster = MonsterTbl.Instance.GetData(MonsterData3); break;
                }

                Debug.Log("名前:" + monster.Name + "レアリティ:" + monster.Rarity + "ID:" + monster.ID);

                get_check = false;
                if (MonsterStatus.IsGetMonster(new CryptInt(monster.ID)))
                {
                    MonsterStatus.SInfo info = MonsterStatus.GetMonsterInfo(new CryptInt(monster.ID));
                    if (info.Level.val >= monster.MaxLV)
                    {
                        get_check = true;
                    }
                }

                // A monster that reached max level since the draw is dropped without replacement,
                // so this path can yield fewer than three monster entries.
                if (!get_check)
                {
                    monsterList.Add(monster);
                }


            }
        }

        // 最初にクリアしておく
        m_SpcealShopList.Clear();

        // 各モンスターごとに処理をする
        for (int i = 0; i < monsterList.Count; ++i)
        {
            // 説明文
            string text = string.Empty;

            // モンスターの取得
            MonsterData monster = monsterList[i];



            // 説明文とモンスターの登録
            switch (monster.Rarity)
            {
                // Rarity sets both price and description: 0 to 500, 1 to 2000, 2 to 5000, 3 to
                // 15000, 4 to 30000. Any other rarity adds no entry.
                case 0:
                    text = string.Format(TextManager.GetText(TextTag.EventRewardCoinDiscription), 500);
                    _addSpecialShopDummyData(monsterList[i].ID, eShopItemType.Monster, 500, monsterList[i].Name, text,new SPaymentData());
                    break;
                case 1:
                    text = string.Format(TextManager.GetText(TextTag.EventRewardCoinDiscription), 2000);
                    _addSpecialShopDummyData(monsterList[i].ID, eShopItemType.Monster, 2000, monsterList[i].Name, text, new SPaymentData());
                    break;
                case 2:
                    text = string.Format(TextManager.GetText(TextTag.EventRewardCoinDiscription), 5000);
                    _addSpecialShopDummyData(monsterList[i].ID, eShopItemType.Monster, 5000, monsterList[i].Name, text, new SPaymentData());
                    break;
                case 3:
                    text = string.Format(TextManager.GetText(TextTag.EventRewardCoinDiscription), 15000);
                    _addSpecialShopDummyData(monsterList[i].ID, eShopItemType.Monster, 15000, monsterList[i].Name, text, new SPaymentData());
                    break;
                case 4:
                    text = string.Format(TextManager.GetText(TextTag.EventRewardCoinDiscription), 30000);
                    _addSpecialShopDummyData(monsterList[i].ID, eShopItemType.Monster, 30000, monsterList[i].Name, text, new SPaymentData());
                    break;
            }


        }

        // スペシャルショップのアイテムを登録
        _addSpecialShopDummyData(1, eShopItemType.Maelstrom, 500, TextManager.GetText(TextTag.Item_Maelstrom), TextManager.GetText(TextTag.ItemDesc_Maelstrom), new SPaymentData());
        // The fixed items use shopIDs 1 to 3, which the row controller maps to time slots. Monster
        // entries use the monster ID as shopID, so shopID alone does not identify an entry without
        // its type.
        _addSpecialShopDummyData(2, eShopItemType.Twice, 200, TextManager.GetText(TextTag.Item_CoinGetx2), TextManager.GetText(TextTag.ItemDesc_CoinGetx2), new SPaymentData());
        _addSpecialShopDummyData(3, eShopItemType.Twice, 500, TextManager.GetText(TextTag.Item_CoinGetx3), TextManager.GetText(TextTag.ItemDesc_CoinGetx3), new SPaymentData());
 
    }

    /// <summary>
    /// モンスターをランダムで取得
    /// </summary>
    /// <returns></returns>
    private MonsterData GetRandomMonster()
    {
        // レア度をランダムで１ショット抽選してそのレア度を取り出す
        int rarity = GetRairtyInRandom();

        // レア度のリストを取得
        List<int> monsterIdList = MonsterTbl.Instance.GetRarityList(rarity);

        // モンスターを格納するリスト
        List<MonsterData> list = new List<MonsterData>();

        // モンスターを取得
        for (int i = 0; i < monsterIdList.Count; ++i)
        {
            int id = monsterIdList[i];
            MonsterData data = MonsterTbl.Instance.GetData(id);
            list.Add(data);
        }
        
        // モンスター抽選
        int rand = UnityEngine.Random.Range(0, list.Count);
        return list[rand];
    }

    /// <summary>
    /// モンスターのレア度を抽選する
    /// </summary>
    /// <returns></returns>
    private int GetRairtyInRandom()
    {
        // Weights accumulate to 60, 90, 98, 99.5 and 100. Example: a draw of 95.2 passes 60 and 90
        // and stops at 98, giving rarity 2. Zero-weight rarities are skipped, and 0 is the
        // fallback.
        float rate = UnityEngine.Random.Range(0f, 100f);

        int rarity = 0;
        float per = 0;

        for (int i = 0; i < 5; ++i)
        {
            float w = GetRarityRate(i);
            per += w;

            if (w != 0.0f && rate <= per)
            {
                rarity = i;
                break;
            }
        }

        return rarity;
    }

    /// <summary>
    /// レア度の確率を返す
    /// </summary>
    /// <param name="rarity"></param>
    /// <returns></returns>
    private float GetRarityRate(int rarity)
    {
        // The weights total 100, matching the 0 to 100 range drawn in GetRairtyInRandom.
        float rate = 0.0f;
        switch (rarity)
        {
            case 0: rate = 60.0f; break;
            case 1: rate = 30.0f; break;
            case 2: rate = 8.0f; break;
            case 3: rate = 1.5f; break;
            case 4: rate = 0.5f; break;
        }
        return rate;
    }

    public static System.DateTime GetTimeStamp(int index)
    {
        if (instance != null)
        {
            return instance._GetTimeStamp(index);
        }
        // Without an instance, the row controller sees the item as just bought and shows a
        // countdown of about "4:01".
        return System.DateTime.Now;
    }

    private System.DateTime _GetTimeStamp(int index)
    {
        // An unknown index returns the current time. Known slots are copied with seconds dropped,
        // and a never-set slot keeps DateTime's default year-1 value.
        System.DateTime data = System.DateTime.Now;
        switch (index)
        {
            case 1: data = new System.DateTime(ShopManager.Item1.Year, ShopManager.Item1.Month, ShopManager.Item1.Day, ShopManager.Item1.Hour, ShopManager.Item1.Minute, 00);break;
            case 2: data = new System.DateTime(ShopManager.Item2.Year, ShopManager.Item2.Month, ShopManager.Item2.Day, ShopManager.Item2.Hour, ShopManager.Item2.Minute, 00); break;
            case 3: data = new System.DateTime(ShopManager.Item3.Year, ShopManager.Item3.Month, ShopManager.Item3.Day, ShopManager.Item3.Hour, ShopManager.Item3.Minute, 00); break;

            case 4: data = new System.DateTime(ShopManager.Monster1.Year, ShopManager.Monster1.Month, ShopManager.Monster1.Day, ShopManager.Monster1.Hour, ShopManager.Monster1.Minute, 00);break;
            case 5: data = new System.DateTime(ShopManager.Monster2.Year, ShopManager.Monster2.Month, ShopManager.Monster2.Day, ShopManager.Monster2.Hour, ShopManager.Monster2.Minute, 00);break;
            case 6: data = new System.DateTime(ShopManager.Monster3.Year, ShopManager.Monster3.Month, ShopManager.Monster3.Day, ShopManager.Monster3.Hour, ShopManager.Monster3.Minute, 00);break;
        }

        return data;
    }

}
