/*
 * Runs sign-in as a state machine stepped from Update. Auth arms it, anonymous Firebase sign-in
 * through AuthMng fills in the Firebase ID, and a form post to the user registration script
 * finishes it by storing the returned user ID. Callers poll IsEnd. The web callback moves the
 * state from 11 to 12 on success, or back to 10 on error, so a failing request is retried each
 * time.
 */
using UnityEngine;
using BCPUtility;

public class LoginResponse
{
    public eNetworkError Error;
    public int id;

    /// <summary>
    /// Defaults stand for the reply fields: Success, and id -1, the same value Login uses for "no
    /// user yet".
    /// </summary>
    public LoginResponse()
    {
        Error = eNetworkError.Success;
        id = -1;
    }
}

public class Login : MonoBehaviour
{
    public enum EProviderType
    {
        UNITY,          // Unity
        ANONYMOUS,      // 匿名
        EMAIL,          // メール
        GOOGLE,         // Google
    }

    private string   userName;
    private string   firebaseID = string.Empty;
    /// <summary>
    /// -1 means not registered; Auth starts sign-in only while it holds this value.
    /// </summary>
    private int      userID = -1;
    private int      provider;
    private string   url = "User/userregist.php";

    private bool           isEnd;
    private WebAct         web;
    private LoginResponse  response;
    private int            state;

    public string FirebaseID { get { return firebaseID; } set { firebaseID = value; } }
    public int    UserID     { get { return userID; } set { userID = value; } }
    public string UserName   { get { return userName; } set { userName = value; } }
    public int    Provider   { get { return provider; } set { provider = value; } }

    // 認証
    public void Auth(string name)
    {
        isEnd = false;
        userName = name;

        // 初認証
        if (userID == -1)
        {
            // 匿名で認証
            state = 1;
        }

        // When an ID is already stored, the state is still the -1 set in Start, so nothing is
        // queued and the call finishes immediately.
        if (state <= 0)
        {
            isEnd = true;
        }
    }

    // 認証終了
    public bool IsEnd()
    {
        return isEnd;
    }

    // Use this for initialization
    void Start()
    {
        fileLoad();

        // Leaves the machine idle; Update does nothing for -1 or any other value without a case.
        state = -1;
    }

    void Update()
    {
        switch (state)
        {
            // 匿名で認証
            case 1:
                AuthMng.AnonymousSignIn();
                ++state;
                break;

            // 匿名の認証が終わったら
            case 2:
                // Polled every frame until AuthMng reports the attempt is over; a failed attempt
                // returns to 1 and signs in again.
                if (AuthMng.IsSignInEnd())
                {
                    // 匿名認証できた
                    if (AuthMng.IsSignIn())
                    {
                        FirebaseID = AuthMng.GetUserInfo().UserId;
                        Provider = (int)EProviderType.ANONYMOUS;

                        // 認証できた既存ユーザーにユーザー名を後付け
                        AuthMng.ChangeProfile(UserName);

                        state = 10;
                    }
                    // 失敗
                    else
                    {
                        state = 1;
                    }
                }
                break;

            // ログイン処理
            case 10:
                // Registers with the device identifier and provider UNITY, which replaces the
                // ANONYMOUS provider set in state 2.
                unityRegist();  // テスト用
                ++state;
                break;

            // 終了待ち
            case 11:
                // Waits here until delegateUnityRegist changes the state.
                break;

            // 結果チェック
            case 12:
                // response is the object parsed in delegateUnityRegist just before the state
                // reached 12.
                userID = response.id;
                fileSave();

                state = 100;
                break;

            case 100:
                isEnd = true;
                break;
        }
    }

    // ユーザー情報をデバイスに保存
    private void fileSave()
    {
    }

    // ユーザー情報を取得
    private void fileLoad()
    {
        if (userID != -1)
        {
            Debug.Log("Login : " + userID);
            Debug.Log("Provider : " + provider);
        }
    }

    // ユーザー登録
    private void userRegist()
    {
        web = WebAct.Create();
        web.SetURL(url);
        web.AddField("userid", firebaseID);
        web.AddField("provider", provider);
        web.AddField("name", userName);
        web.AddField("test", 0);
        web.StartAccess(delegateUnityRegist);
    }

    // ユニティで認証
    private void unityRegist()
    {
        web = WebAct.Create();
        web.SetURL(url);
        web.AddField("userid", SystemInfo.deviceUniqueIdentifier);
        web.AddField("provider", (int)EProviderType.UNITY);
        web.AddField("name", userName);
        web.AddField("test", 1);
        provider = (int)EProviderType.UNITY;
        web.StartAccess(delegateUnityRegist);
    }

    private void delegateUnityRegist()
    {
        if (web.IsError())
        {
            Debug.LogWarning("login error");
            // 登録をやり直す
            state = 10;
        }
        else
        {
            response = JsonWrapper.ToObject<LoginResponse>(web.GetText());
            Debug.Log("login success : " + response.id);
            // Only called while waiting in state 11, so this increment moves the state to 12.
            ++state;
        }
    }
}
