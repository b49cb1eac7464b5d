/*
 * Mirrors a player's progress to the Firebase Realtime Database under users/<FirebaseID> and reads
 * it back into BCProfile. The static wrappers forward to one persistent instance set in Awake. The
 * write wrappers do nothing until that instance exists and ServiceMng reports a non-empty Firebase
 * ID. ConnectDB must run before any write, because every write goes through the root reference it
 * stores. GetUserInfo starts an asynchronous read whose continuation copies the snapshot into
 * BCProfile and sets two flags, which callers poll through IsGetUserInfo and IsGetUserInfoSuccess.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Firebase.Database;
using Firebase.Unity.Editor;
using BCPUtility;

public class Fdb : MonoBehaviour
{
    /// <summary>
    /// Purchase record serialized with JsonUtility and stored under the user's iap node; type holds
    /// an IapItemType value, and item is the coin count for coin purchases or the monster ID for
    /// monster purchases.
    /// </summary>
    public class Iap
    {
        public string productid;
        public int    type;       // 0=コイン, 1=モンスター
        public string price;
        public int    item;
    }

    // DBに保存するモンスター情報
    public class Monster
    {
        public int monsterid;
        public int level;
    }

    // アイテムの種類
    public enum IapItemType
    {
        COIN = 0,       // コイン
        MONSTER = 1,    // モンスター
        MEALSTROM = 2,
    }


    /// <summary>
    /// Set by the first Awake; while it is null every static wrapper is a no-op or returns its
    /// fallback value.
    /// </summary>
    public static Fdb instance = null;     // インスタンス
    private DatabaseReference reference;

    /// <summary>
    /// Written by the database task's continuation, which may run off the main thread; volatile so
    /// the main thread polling it sees the change. It is set after getValueSuccess and the profile
    /// copy, so the poll ends only once both are done.
    /// </summary>
    private volatile bool getValueAsyncFlg; // 非同期処理終了（別スレッドで最後に立つ）
    /// <summary>
    /// True only when the read completed without being cancelled or faulting, even if the user node
    /// held nothing.
    /// </summary>
    private bool getValueSuccess;       // 非同期処理成功

    // DB接続
    public static void ConnectDB()
    {
        if (instance != null)
        {
            instance.connectDB();
        }
    }

    // ユーザー名をDB登録
    public static void SetUserName(string name)
    {
        // The Firebase ID comes from the Login component through ServiceMng and stays empty until
        // anonymous sign-in succeeds, so writes made before that are dropped without notice.
        if (instance != null && ServiceMng.FirebaseID() != string.Empty)
        {
            instance.setUserName(name);
        }
    }

    // ユーザー情報を取得
    public static void GetUserInfo()
    {
        if (instance != null)
        {
            instance.getUserInfo();
        }
    }

    // ユーザー情報を取得終了
    public static bool IsGetUserInfo()
    {
        if (instance != null)
        {
            // False from the moment GetUserInfo starts until its continuation ends; before any
            // GetUserInfo call it is also false, the field default.
            return instance.getValueAsyncFlg;
        }

        // With no instance there is no read to wait for, so it reports finished;
        // IsGetUserInfoSuccess reports false in that case.
        return true;
    }

    // ユーザー情報を取得成功
    public static bool IsGetUserInfoSuccess()
    {
        if (instance != null)
        {
            return instance.getValueSuccess;
        }

        return false;
    }

    // プレイヤーのレベル
    public static void PlayerLevel(int level)
    {
        if (instance != null && ServiceMng.FirebaseID() != string.Empty)
        {
            instance.playerLevel(level);
        }
    }

    // ステージ更新
    public static void UpdateStage(int stage)
    {
        if (instance != null && ServiceMng.FirebaseID() != string.Empty)
        {
            instance.updateStage(stage);
        }
    }

    // 敵強化値
    public static void UpdateEnemyLv(int enemylv)
    {
        if (instance != null && ServiceMng.FirebaseID() != string.Empty)
        {
            instance.updateEnemyLv(enemylv);
        }
    }

    // コイン所持数更新
    public static void UpdateCoin(int freecoin, int paidcoin)
    {
        if (instance != null && ServiceMng.FirebaseID() != string.Empty)
        {
            instance.updateCoin(freecoin, paidcoin);
        }
    }

    // コイン購入
    public static void PurchaseCoin(SPaymentData data, int num)
    {
        if (instance != null && ServiceMng.FirebaseID() != string.Empty)
        {
            instance.purchaseCoin(data, num);
        }
    }

    // モンスター購入
    public static void PurchaseGacha(SPaymentData data, int monsterid)
    {
        if (instance != null && ServiceMng.FirebaseID() != string.Empty)
        {
            instance.purchaseGacha(data, monsterid);
        }
    }

    // モンスター更新（所持したとき）
    public static void UpdateMonster(int monsterid, int level)
    {
        if (instance != null && ServiceMng.FirebaseID() != string.Empty)
        {
            instance.updateMonster(monsterid, level);
        }
    }


    private void Awake()
    {
        if (instance == null)
        {
            // GetComponent returns this same component. The object survives scene loads, and any
            // later copy destroys itself, so only the first instance is kept.
            instance = this.gameObject.GetComponent<Fdb>();
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    // DB接続
    private void connectDB()
    {
        // Sets the database URL used in editor runs on the default Firebase app, before the root
        // reference is fetched.
        FirebaseEditorExtensions.SetEditorDatabaseUrl(Firebase.FirebaseApp.DefaultInstance, "https://YOUR-PROJECT-ID.firebaseio.com/");

        // Root reference shared by every write below; it stays null until this runs.
        reference = FirebaseDatabase.DefaultInstance.RootReference;
    }

    // ユーザー名登録
    private void setUserName(string name)
    {
        // Only the name write checks for a missing connection; the other writes use the reference
        // directly.
        if (reference == null)
            return;

        reference.Child("users").Child(ServiceMng.FirebaseID()).Child("name").SetValueAsync(name);
    }

    // プレイヤーのレベル
    private void playerLevel(int level)
    {
        // Stored at users/<id>/playerlevel and followed by a coin refresh, so a level change also
        // rewrites freecoin and paidcoin.
        reference.Child("users").Child(ServiceMng.FirebaseID()).Child("playerlevel").SetValueAsync(level);

        updateCoin();
    }

    // ステージ更新
    private void updateStage(int stage)
    {
        reference.Child("users").Child(ServiceMng.FirebaseID()).Child("stage").SetValueAsync(stage);
    }

    // 敵強化
    private void updateEnemyLv(int enemylv)
    {
        reference.Child("users").Child(ServiceMng.FirebaseID()).Child("enemylv").SetValueAsync(enemylv);

        updateCoin();
    }

    // コイン所持数更新
    private void updateCoin()
    {
        // Without a MedalMng instance the coin nodes keep their previous values.
        if (MedalMng.instance == null)
        {
            return;
        }

        updateCoin(MedalMng.GetMedalNum(), MedalMng.GetBuyMedalNum());
    }

    // コイン所持数更新
    private void updateCoin(int freecoin, int paidcoin)
    {
        // Two separate SetValueAsync calls whose tasks are not awaited.
        reference.Child("users").Child(ServiceMng.FirebaseID()).Child("freecoin").SetValueAsync(freecoin);
        reference.Child("users").Child(ServiceMng.FirebaseID()).Child("paidcoin").SetValueAsync(paidcoin);
    }

    // コイン購入
    private void purchaseCoin(SPaymentData data, int num)
    {
        Iap iap = new Iap();
        iap.productid = data.productid;
        iap.type = (int)IapItemType.COIN;
        iap.price = data.price;
        iap.item = num;

        string json = JsonUtility.ToJson(iap);

        // Local time to the second, formatted as 14 digits, used as the child key so each purchase
        // gets its own node and the keys sort by time. Two purchases in the same second share a
        // key, and the later write replaces the earlier one.
        string day = DateTime.Now.ToString("yyyyMMddHHmmss");

        // SetRawJsonValueAsync stores the JSON as a child tree with the fields productid, type,
        // price and item.
        reference.Child("users").Child(ServiceMng.FirebaseID()).Child("iap").Child(day).SetRawJsonValueAsync(json);

        // Unlike updateCoin(), this reads MedalMng's CryptMedalNum and CryptMedalBuyNum values
        // directly, without checking MedalMng.instance.
        updateCoin(MedalMng.CryptMedalNum.val, MedalMng.CryptMedalBuyNum.val);
    }

    // モンスター購入
    private void purchaseGacha(SPaymentData data, int monsterid)
    {
        Iap iap = new Iap();
        iap.productid = data.productid;
        iap.type = (int)IapItemType.MONSTER;
        iap.price = data.price;
        iap.item = monsterid;

        string json = JsonUtility.ToJson(iap);

        string day = DateTime.Now.ToString("yyyyMMddHHmmss");

        // Monster purchases store the monster ID in item and, unlike coin purchases, do not
        // rewrite the coin counts.
        reference.Child("users").Child(ServiceMng.FirebaseID()).Child("iap").Child(day).SetRawJsonValueAsync(json);
    }

    // モンスター更新（所持したとき）
    private void updateMonster(int monsterid, int level)
    {
        Monster monster = new Monster();
        monster.monsterid = monsterid;
        monster.level = level;

        // Key is monster<ID>; for example, monsterid 12 gives monster12. Writing the same monster
        // again overwrites its entry, and getMonster finds entries by probing these keys.
        string monster_key = "monster" + monsterid;
        string json = JsonUtility.ToJson(monster);

        reference.Child("users").Child(ServiceMng.FirebaseID()).Child("monster").Child(monster_key).SetRawJsonValueAsync(json);

        updateCoin();
    }

    // ユーザー情報取得してBCProfileに格納
    private void getUserInfo()
    {
        // Both flags are cleared before the read starts, so a poll made right after this call
        // waits for the new result rather than a previous one.
        getValueSuccess = false;
        getValueAsyncFlg = false;

        // The ContinueWith body may run on a task thread rather than Unity's main thread, and it
        // writes BCProfile from there.
        FirebaseDatabase.DefaultInstance
            .GetReference("users/" + ServiceMng.FirebaseID())
            .GetValueAsync().ContinueWith(task => 
        {
            if (task.IsCanceled)
            {
                Debug.Log("canceled");
            }
            else if (task.IsFaulted)
            {
                Debug.Log("faulted");
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                // A missing user node gives a null Value. Nothing is restored in that case, but
                // the read still counts as a success; only BCProfile.DatabaseRecover staying unset
                // distinguishes a new user.
                if (snapshot != null && snapshot.Value != null)
                {
                    getUserProfile(snapshot);
                    getMonster(snapshot);

                    // 復元フラグオン
                    BCProfile.DatabaseRecover = true;
                }

                getValueSuccess = true;
            }

            // Reached after all three branches, so pollers also stop waiting when the read is
            // cancelled or faults.
            getValueAsyncFlg = true;
        });
    }

    // ユーザー情報
    private void getUserProfile(DataSnapshot snap)
    {
        // Any of these fields missing from the node comes back as -1 through getChildValueInt and
        // is stored in BCProfile that way.
        int playerlevel = getChildValueInt(snap, "playerlevel");
        int stage       = getChildValueInt(snap, "stage");
        int enemylv     = getChildValueInt(snap, "enemylv");
        int freecoin    = getChildValueInt(snap, "freecoin");
        int paidcoin    = getChildValueInt(snap, "paidcoin");

        BCProfile.PlayerLevel = new CryptInt(playerlevel);
        BCProfile.Stage       = new CryptInt(stage);
        BCProfile.EnemyLv     = new CryptInt(enemylv);
        BCProfile.CoinNum     = new CryptInt(freecoin);
        BCProfile.BuyCoinNum  = new CryptInt(paidcoin);
    }

    // モンスター
    private void getMonster(DataSnapshot snap)
    {
        // With no monster node, BCProfile.MonsterList is left as it was.
        if (snap.Child("monster").Value == null)
        {
            return;
        }

        snap = snap.Child("monster");

        var list = new System.Collections.Generic.List<BCProfile.SMonster>();

        // Probes the keys monster0 to monster239 in order, so the list comes out sorted by ID, and
        // entries keyed above 239 are never read.
        for (int i = 0; i < 240; i++)
        {
            string monster_key = "monster" + i;
            if (snap.Child(monster_key).Value != null)
            {
                // A missing monsterid or level child becomes 0, because Convert.ToInt32 maps null
                // to 0.
                int monsterid = Convert.ToInt32(snap.Child(monster_key).Child("monsterid").Value);
                int level = Convert.ToInt32(snap.Child(monster_key).Child("level").Value);
                BCProfile.SMonster monster = new BCProfile.SMonster(new CryptInt(monsterid), new CryptInt(level));

                list.Add(monster);
            }
        }

        BCProfile.MonsterList = list;
    }

    // 指定した子のデータを取得
    private int getChildValueInt(DataSnapshot snap, string key)
    {
        // -1 marks a missing child. A present value goes through Convert.ToInt32, which throws for
        // numbers outside the int range.
        int ret = -1;
        if (snap.Child(key).Value != null)
        {
            ret = Convert.ToInt32(snap.Child(key).Value);
        }

        return ret;
    }
}
