/*
 * Persistent service hub: it keeps one instance across scenes, holds the Login component on its
 * own object, and spawns the auth and database prefabs as its children in Start. Its static
 * methods expose the login results to other code, and they return -1, an empty string, null or
 * true when no instance exists yet.
 */
using UnityEngine;
using UnityEngine.Events;
using BCPUtility;

public class ServiceMng : MonoBehaviour
{
    public static ServiceMng instance = null;     // サービスマネージャー

    public GameObject    authprefab;               // ログインPrefab
    public GameObject    dbprefab;                 // DB Prefab

    private Login       login;

    // ユーザー名
    public static string UserName()
    {
        return BCProfile.Name;
    }

    // ユーザーID
    public static int UserID()
    {
        if (instance != null)
        {
            return GetLoginClass().UserID;
        }

        return -1;
    }

    public static string FirebaseID()
    {
        if (instance != null)
        {
            return GetLoginClass().FirebaseID;
        }

        return string.Empty;
    }

    // ログインクラス取得
    public static Login GetLoginClass()
    {
        if (instance != null)
        {
            return instance.login;
        }

        return null;
    }

    // 認証
    public static void Auth(string name)
    {
        if (instance != null)
        {
            instance.login.Auth(name);
        }
    }

    // 認証終了
    public static bool IsAuthEnd()
    {
        if (instance != null)
        {
            return instance.login.IsEnd();
        }

        return true;
    }

    // ユーザー名変更
    public static void ChangeName(string name)
    {
        if (instance != null)
        {
            instance.changeName(name);
        }
    }


    private void Awake()
    {
        if (instance == null)
        {
            // シーンを跨いでオブジェクトを削除しない場合
            instance = this.gameObject.GetComponent<ServiceMng>();
            // Login must be on the same GameObject; otherwise login is null, and Auth, IsAuthEnd
            // and the ID getters throw NullReferenceException.
            login    = this.gameObject.GetComponent<Login>();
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
        // ユーザ認証Prefabを生成
        var authObject = Instantiate(authprefab);
        // Children of an object marked DontDestroyOnLoad survive scene loads along with it.
        authObject.transform.parent = this.gameObject.transform;

        // ゲーム用データベースPrefabを生成
        var dbObject = Instantiate(dbprefab);
        dbObject.transform.parent = this.gameObject.transform;
    }

    // Update is called once per frame
    void Update()
    {

    }

    // ユーザ名を変更する
    private void changeName(string name)
    {
        // Posts the new name to the same registration script, sending the device identifier as
        // userid to match the entry made at login. Errors are ignored and the reply is not read.
        string url = "User/userregist.php";
        WebAct web = WebAct.Create();
        web.SetURL(url);
        // 登録(Login.unityRegist)と同じIDで送る
        web.AddField("userid", SystemInfo.deviceUniqueIdentifier);
        web.AddField("provider", GetLoginClass().Provider);
        web.AddField("name", name);
        web.AddField("test", 0);
        web.StartAccessOffError(null);
    }
}
