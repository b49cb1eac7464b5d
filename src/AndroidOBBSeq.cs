/*
 * Runs an Android startup state machine that makes sure the main OBB expansion file is available
 * before the game moves on. Update dispatches on m_State: obbCheck probes the expansion path, a
 * message waits for the player's OK, DownloadStart requests the fetch and starts the loadLevel
 * coroutine, and DOWNLOAD mirrors load progress until the coroutine raises m_IsDlEnd. The
 * coroutine and Update share expPath, www and m_IsDlEnd. Other code polls the static IsEnd, which
 * turns true when the sequence finishes or is skipped.
 */
using UnityEngine;
using System.Collections;

public class AndroidOBBSeq : MonoBehaviour {

    //ゲームの起動シーケンス
    //0 なにもしない
    //1 OBBチェック
    //2 ContactAccess
    //3 一括チェックによる認証
    //4 ダウンロード
    //5 バックグラウンドダウンロード
    //6 終了
    //7 準備用ストレージが見つからない
    //8 エラー
    private enum EState {
        NO_ACT = 0,
        OBBCHECK = 1,
        FIRST_CNTACT = 2,
        FIRST_CHECK = 3,
        DL_WINDOW = 4,
        DOWNLOAD = 5,
        DOWNLOAD_END = 6,
        NO_STORAGE = 7,
        ERROR = 8
    };

    static AndroidOBBSeq instance = null;

    private int m_State;    
    private bool m_IsEnd;
    private bool m_IsDlEnd;
	
    /// <summary>
    /// Needs Awake to have set instance first.
    /// </summary>
    public static bool IsEnd() {
        return instance.m_IsEnd;
    }
    


    /// <summary>
    /// Starts at OBBCHECK. Only on Android is m_IsEnd false, so elsewhere Update returns at once.
    /// </summary>
    void Awake(){
		instance = gameObject.GetComponent<AndroidOBBSeq> (); 
        m_State = (int)EState.OBBCHECK;
        m_IsEnd = !GooglePlayDownloader.RunningOnAndroid();

		if(Application.platform == RuntimePlatform.IPhonePlayer){
			m_IsEnd = true;
        }
    }


    void Start (){
    }
    
    
    string expPath;
    private string logtxt;
    private bool fetchStarted = false;
    private bool downloadStarted = false;
    private WWW www;
    
    void Update (){
        if (m_IsEnd) {
            return;
        }

        switch(m_State){
        //OBBチェック
        case (int)EState.OBBCHECK:
            obbCheck();
            break;
        //最初のContactAccessの承認を得る
        case (int)EState.FIRST_CNTACT:
                // The OK callback later moves to DL_WINDOW; switching to FIRST_CHECK now keeps the
                // window from reopening every frame.
                UIMessageWindow.OpneMiniOK(string.Empty, TextManager.GetText(TextTag.OBB_Start), () =>
                {
                    UIMessageWindow.Close();
                    m_State = (int)EState.DL_WINDOW;
                });
                m_State = (int)EState.FIRST_CHECK;
                break;

        //最初のContactAccessの承認が終わるのを待つ
        case (int)EState.FIRST_CHECK:
                break;

	    // DownloadStart returning 0 starts DOWNLOAD and 2 means no expansion path; 1 (off Android)
	    // leaves the state unchanged, so the call repeats next frame.
	    case (int)EState.DL_WINDOW:
		    //ダウンロード開始
		    switch(DownloadStart()){
                case 0:
                        //ダウンロード中
                        LoadingUIMgr.Instance().OpenLoading(0.0f);
                        m_State = (int)EState.DOWNLOAD;
                        break;
                    case 2:
                        //ファイルが無いエラー
                        m_State = (int)EState.ERROR;
                        break;
                }
		    break;
	    
	    case (int)EState.DOWNLOAD:
                // www stays null until loadLevel finds the main OBB path.
                if (www != null)
                {
                    LoadingUIMgr.Instance().LoadingGauge(www.progress);
                }
                if (m_IsDlEnd){
                    m_State = (int)EState.DOWNLOAD_END;
                }
                break;
        
        case (int)EState.DOWNLOAD_END:
            m_IsEnd = true;
            break;

        //準備用ストレージが見つからない
        case (int)EState.NO_STORAGE:
            // The callback does nothing and ERROR has no case in this switch, so the sequence
            // stops here with IsEnd still false.
            UIMessageWindow.OpneMiniOK(string.Empty, TextManager.GetText(TextTag.OBB_NoStorage), () =>
                {
                    return;
                });
            m_State = (int)EState.ERROR;
            break;
		}
    }

    //-------------------
    void obbCheck()
    {
        expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null) {
            m_State = (int)EState.NO_STORAGE;
        }
        else {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
            m_State = (int)EState.FIRST_CNTACT;
            m_IsEnd = false;

            // Both main and patch OBB paths already resolve, so nothing needs downloading and the
            // sequence ends at once.
            if (mainPath!=null && patchPath!=null) {
                //OBBを使用する場合はここ
                m_State = (int)EState.NO_ACT;
                m_IsEnd = true;
            }
        }
    }

    //--------------
    // 認証がとれているすｐで以下を呼び出す
    int DownloadStart(){
        m_IsDlEnd = false;
        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            return 1;
        }

        expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null)
        {
            return 2;
        }

        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
        
        // fetchStarted keeps the fetch and the coroutine to one start each; FetchOBB is asked for
        // only when the main file is absent, but the coroutine always starts and waits for the
        // file.
        if (!fetchStarted)
        {
            fetchStarted = true;

            if (mainPath == null)
            {
                GooglePlayDownloader.FetchOBB();
            }
            StartCoroutine(loadLevel());
        }

        return 0;
    }
	
   
    protected IEnumerator loadLevel(){
        string mainPath;
        do
        {
            // Polls every half second, with no limit, until the main OBB path resolves.
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        } while (mainPath == null);
        
        if (!downloadStarted){
            downloadStarted = true;
            string uri = "file://" + mainPath;
            www = WWW.LoadFromCacheOrDownload(uri, 0);      // versionをzeroにする
            yield return www;
            
            // On error only a log line is written and m_IsDlEnd stays false, so Update stays in
            // DOWNLOAD.
            if (www.error != null) {
                Debug.Log("ww error " + www.error);
            }
            else{
                m_IsDlEnd = true;
            }       
        }
    }
}
