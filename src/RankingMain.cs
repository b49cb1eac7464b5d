/*
 * Runs the ranking-event screens as a per-frame state machine layered over the game UI. Start
 * builds the ranking UI under the game canvas and hooks the ranking button. It then issues a chain
 * of RankingManager requests, waiting on isAccess after each one, before it sets m_IsInitialized.
 * Each frame, Update runs the current state's Check step; if that step called ChangeState, Update
 * runs Exit on the old state and Init on the new one, then Exec on whichever state is current.
 * Button handlers mostly raise request flags that a later Check consumes. Server-backed Init steps
 * are coroutines that clear m_IsStateInitialized and set it again when done, so Check steps wait
 * for them.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// ランキングメイン
/// </summary>
public class RankingMain : MonoBehaviour
{
    // メインの状態
    enum State
    {
        Stay,                // 待機中
        EntryRanking,        // 参加ランキング
        RankingWindow,       // ランキングウィンドウ
        RankingResult,       // ランキング結果
        GetReward,           // 報酬取得
        Max                  // 最大
    }

    // サブ状態
    enum SubState
    {
        Init,       // 初期化
        Check,      // チェック
        Exec,       // 更新
        Exit,       // 終了
    }

    // 参加ランキングウィンドウを開いたかどうかＰｌａｙｅｒＰｒｅｆｓのキー
    const string ENTRY_WINDOW_OPEN_SAVE_KEY = "EntryWindowOpen";

    [SerializeField] GameObject m_PrefRankingUI;                 // ランキングUIのプレハブ
    [SerializeField] Canvas m_GameUICanvas;                      // ゲームUIのキャンバス
    [SerializeField] GameObject m_PrefMonsterAcquisition;        // 仮：ポップアップの下に出す獲得モンスター一覧window
    [SerializeField] GameObject m_PrefMonsterComposition;        // 仮：ポップアップの下に出す合成モンスターリストwindow

    RankingUI m_RankingUI;                     // ランキングUI
    /// <summary>
    /// Set only by ChangeState and cleared at the start of every Update, so a transition happens in
    /// the same frame its Check step requests it.
    /// </summary>
    bool m_ChangeStateRequest;                 // 状態変化リクエスト
    State m_CurState  = State.Stay;            // 現在の状態
    State m_ReqState;                          // リクエストされた状態
    State m_PrevState;                         // 前の状態
    bool m_IsInitialized;                      // true:初期化済み
    /// <summary>
    /// Stays false while a state's Init coroutine is still talking to the server. The Check steps
    /// of EntryRanking, RankingWindow and RankingResult return early until it is true, and
    /// GetReward's Check waits for it before returning to Stay.
    /// </summary>
    bool m_IsStateInitialized;                 // true:状態初期化済み
    bool m_ReqOpenRankingWindow;               // ランキングウィンドウのオープンリクエスト
    bool m_ReqCloseRankingWindow;              // ランキングウィンドウのクローズリクエスト
    /// <summary>
    /// Keeps StateStay_Check from starting a new RankingInit coroutine every frame. It is cleared
    /// before one starts and set again only when that coroutine has entered a new event.
    /// </summary>
    bool m_RankingInit = true;
    Button m_RankingButton;

    /// <summary>
    /// Chooses whether opening the ranking goes to the entry window first or straight to the
    /// ranking window. It is restored from PlayerPrefs in Start.
    /// </summary>
    bool m_IsOpendEntryRankingWindow;          // 参加ランキングウィンドウを開いたかどうか
    bool m_ReqGetReward;                       // 報酬取得リクエスト
    bool m_IsClickRewardListButton;            // 報酬リストボタンが押されたかどうか
    bool m_IsOpenRewardList;                   // 報酬リストを開いたかどうか

    IEnumerator Start()
    {
        // 自身の初期化   
        m_CurState = State.Stay;
        // A missing key reads as 0, so on a first run the flag is false and the entry window is
        // shown first.
        m_IsOpendEntryRankingWindow = PlayerPrefs.GetInt(ENTRY_WINDOW_OPEN_SAVE_KEY, 0) == 0 ? false : true;


        if (m_PrefRankingUI != null)
        {
            // Passing false to SetParent keeps the prefab's local layout relative to the canvas
            // instead of its world position.
            m_RankingUI = Instantiate(m_PrefRankingUI, Vector3.zero,Quaternion.identity).GetComponent<RankingUI>();
            m_RankingUI.transform.SetParent(m_GameUICanvas.transform, false);
        }

        if (m_GameUICanvas != null)
        {
            Transform uigCenter = Util.Find(m_GameUICanvas.transform, "uig_middle");

            m_RankingButton = Util.Find(uigCenter, "btn_ranking").GetComponent<Button>();
            m_RankingButton.onClick.AddListener(OnClickOpenWindow);
            // The "ef" child is the "!" marker shown when a finished ranking's result can be
            // claimed. It starts hidden.
            Transform effect = Util.Find(m_RankingButton.transform, "ef");
            if (effect != null)
                effect.gameObject.SetActive(false);
        }

        if (m_RankingButton != null)
        {
            // The button stays hidden until the server checks below decide whether an event is
            // available.
            m_RankingButton.gameObject.SetActive(false);
        }

        // Each RankingManager call is followed by a loop that yields one frame at a time while
        // isAccess is set. This keeps the requests strictly in sequence.
        RankingManager.GetIsEventOpen();
        while (RankingManager.isAccess)
        {
            yield return null;
        }

        RankingManager.CheckReward();
        while (RankingManager.isAccess)
        {
            yield return null;
        }
        
        // An entryEventID of -1 means the player is in no event. When an event is open, the player
        // is entered automatically.
        if (RankingManager.isEventOpen && RankingManager.entryEventID == -1)
        {
            RankingManager.EntryRanking();
            while (RankingManager.isAccess)
            {
                yield return null;
            }
        }

        // Remaining time and bonus data are fetched only for an event the player has actually
        // entered.
        if (RankingManager.entryEventID != -1)
        {
            RankingManager.GetEventRemainigTime();
            while (RankingManager.isAccess)
            {
                yield return null;
            }

            RankingManager.GetEventBonusMast();
            while (RankingManager.isAccess)
            {
                yield return null;
            }
        }

        if (ServiceMng.UserID() >= 0)
        {
            // The button shows when an event is open or the player already holds an entry. For
            // example, a closed event with entry 5 still shows the button so the result can be
            // claimed.
            m_RankingButton.gameObject.SetActive(RankingManager.isEventOpen || RankingManager.entryEventID != -1);

            // For a finished event the player entered, the button is forced visible and the "!"
            // marker is lit.
            if (RankingManager.isEntryEventFinished)
            {
                if (RankingManager.entryEventID != -1)
                {
                    m_RankingButton.gameObject.SetActive(true);
                    Transform ef = Util.Find(m_RankingButton.transform, "ef");
                    if (ef != null)
                        ef.gameObject.SetActive(true);
                }
            }
        }

        // 初期化完了
        m_IsInitialized = true;
    }

    void Update()
    {
        m_ChangeStateRequest = false;
        ExecState(SubState.Check);

        if (m_ChangeStateRequest)
        {
            // Exit runs while m_CurState still names the old state, so the old window is closed
            // before the new state's Init starts.
            ExecState(SubState.Exit);
            m_PrevState = m_CurState;
            m_CurState = m_ReqState;
            m_ChangeStateRequest = false;
          ExecState(SubState.Init);
        }
        // Exec runs on the new state in the same frame, while its Init coroutine may still be
        // waiting on the server.
        ExecState(SubState.Exec);
    }

    void ChangeState(State reqState)
    {
        m_ReqState = reqState;
        m_ChangeStateRequest = true;
    }

    void ExecState(SubState subState)
    {
        switch (m_CurState)
        {
            // For EntryRanking, RankingWindow and Stay, the back button under RANKINGSTART focus
            // acts like the close button. RankingResult and GetReward do not react to it.
            case State.EntryRanking: StateEntryRanking(subState); if (TouchManager.BackBtn(TouchManager.Focus.RANKINGSTART)) OnClickCloseWindow(); break;
            case State.RankingWindow: StateRankingWindow(subState); if (TouchManager.BackBtn(TouchManager.Focus.RANKINGSTART)) OnClickCloseWindow();  break;
            case State.Stay: StateStay(subState); if (TouchManager.BackBtn(TouchManager.Focus.RANKINGSTART)) OnClickCloseWindow(); break;
            case State.RankingResult: StateRankingResult(subState); break;
            case State.GetReward: StateGetReward(subState); break;
        }
    }

    IEnumerator EntryRankingInit()
    {
        // This yields only one frame if a request is in flight, then carries on.
        if (RankingManager.isAccess)
            yield return null;

        // The indicator covers the network steps. It is closed at the end on success, or by
        // rankingError.
        LoadingUIMgr.Instance().OpenIndicator(0);

        // 状態初期化状態をオフに
        m_IsStateInitialized = false;

        // データが無ければ取る

        if (RankingManager.entryEventID == -1)
        {
            // This covers a player that Start did not enter, for example because the event was
            // closed at launch.
            RankingManager.EntryRanking();
            while (RankingManager.isAccess)
                yield return null;
        }

        RankingManager.GetEventRemainigTime();
        while (RankingManager.isAccess)
            yield return null;


        RankingManager.GetRewardMastList();
        while (RankingManager.isAccess)
            yield return null;

        // 通信エラーが発生したら終わり
        if (RankingManager.isError)
        {
            // rankingError drops back to Stay. The entry window has not been opened at this point.
            rankingError();
            yield break;
        }

        // 参加ランキングウィンドウを開く
        m_RankingUI.OpenEntryRankingWindow();
        // Later opens in this session skip the entry window and go straight to RankingWindow.
        m_IsOpendEntryRankingWindow = true;

        // ボタンにイベントハンドラ登録
        Transform entryWindow = Util.Find(m_RankingUI.transform, "uig_ranking_group");
        Button closeBtn = Util.Find(entryWindow, "btn_close").GetComponent<Button>();
        // A listener is added each time this state is entered, on the buttons of the window just
        // built, so each holds one.
        closeBtn.onClick.AddListener(OnClickCloseWindow);

        // ベースランキングウィンドウを開く処理
        Button openRankingWindowBtn = Util.Find(entryWindow, "btn0").GetComponent<Button>();
        // With focus now RANKINGSTART, OnClickOpenWindow's focus test passes. The flag it raises
        // is turned into the RankingWindow state by StateEntryRanking_Check.
        openRankingWindowBtn.onClick.AddListener(OnClickOpenWindow);

        // PlayerPrefで参加ランキングウィンドウを開いたかどうかを保存しておく（再びランキング画面を開いたときの処理をわけるため）
        PlayerPrefs.SetInt(ENTRY_WINDOW_OPEN_SAVE_KEY, 1);
        // Save writes the flag out so that it persists across restarts.
        PlayerPrefs.Save();

        m_IsStateInitialized = true;
        LoadingUIMgr.Instance().CloseIndicator();
    }

    void StateEntryRanking_Init()
    {
        StartCoroutine(EntryRankingInit());
    }

    void StateEntryRanking_Check()
    {
        // ここでランキングウィンドウを開こうとしているか判定して、ランキングウィンドウ状態へ移行させる

        // 状態遷移処理が終わっていないので何もしない
        if (!m_IsStateInitialized)
            return;
        // Close is checked before open, so if both were requested the state goes to Stay.
        if (m_ReqCloseRankingWindow)
        {
            ChangeState(State.Stay);

            m_ReqCloseRankingWindow = false;
            return;
        }

        if (m_ReqOpenRankingWindow)
        {
            ChangeState(State.RankingWindow);
            m_ReqOpenRankingWindow = false;
        }
    }

    void StateEntryRanking_Exit()
    {
        // The entry window is closed here, in the same frame that the next state's Init begins.
        m_RankingUI.CloseEntryRankingWindow();
    }

    // 参加ランキングの状態処理
    void StateEntryRanking(SubState subState)
    {
        switch (subState)
        {
            case SubState.Init:
                StateEntryRanking_Init();
                break;

            case SubState.Check:
                StateEntryRanking_Check();
                break;
           
            case SubState.Exec:
                break;

            case SubState.Exit:
                StateEntryRanking_Exit();
                break;
        }
    }

    IEnumerator RankingWindowInit()
    {
        // This also resets m_IsOpenRewardList, so the first press of the reward button opens the
        // list.
        LoadingUIMgr.Instance().OpenIndicator(0);

        // 状態初期化状態をオフに
        m_IsStateInitialized = false;

        // 報酬リストを開いていない状態にしておく
        m_IsOpenRewardList = false;

        // ポイントを送り、ランキングを更新して、順位を取得する
        RankingManager.SendPoint();
        // The point send, ranking update and user-info fetch run back to back. isError is checked
        // only after all three have finished.
        while (RankingManager.isAccess)
            yield return null;

        RankingManager.UpdateRanking();
        while (RankingManager.isAccess)
            yield return null;

        RankingManager.GetUserInfoList();
        while (RankingManager.isAccess)
            yield return null;

        if(RankingManager.isError)
        {
            rankingError();
            yield break;
        }
        // ランキング一覧の取得
        RankingManager.GetRankingInfoList();
        while (RankingManager.isAccess)
            yield return null;

        if (RankingManager.isError)
        {   
            rankingError();
            yield break;
        }

        RankingManager.GetEventRemainigTime();
        while (RankingManager.isAccess)
            yield return null;

        // 報酬を取得（報酬情報は使いまわす）
        if (RankingManager.allRewardMastList == null)
        {
            // The reward master list is kept in RankingManager and fetched only while it is null.
            // For example, after EntryRankingInit has loaded it, this step is skipped.
            RankingManager.GetRewardMastList();
            while (RankingManager.isAccess)
                yield return null;

            // 通信エラーが発生したら終わり
            if (RankingManager.isError)
            {
                rankingError();
                yield break;
            }
        }

        // ランキング順位ウィンドウを開く
        m_RankingUI.OpenRankingWindow();

        // ボタンにイベントハンドラ登録 
        Transform rankingWindow = Util.Find(m_RankingUI.transform, "uig_ranking_window");
        Button closeButton = Util.Find(rankingWindow, "btn_close").GetComponent<Button>();
        // As in the entry window, each visit adds one listener to the buttons of a new window.
        closeButton.onClick.AddListener(OnClickCloseWindow);

        // 報酬リストを取得
        Button rewardListButton = Util.Find(rankingWindow, "btn_reward").GetComponent<Button>();
        // The reward button only raises a flag, and StateRankingWindow_Exec acts on it.
        rewardListButton.onClick.AddListener(OnClickRewardList);

        m_IsStateInitialized = true;
        LoadingUIMgr.Instance().CloseIndicator();
    }
    
    void StateRankingWindow_Init()
    {
        StartCoroutine(RankingWindowInit());
    }

    void StateRankingWindow_Check()
    {
        // 状態遷移処理が終わっていないので何もしない
        if (!m_IsStateInitialized)
            return;
        
        // ランキングウィンドウを閉じる
        if (m_ReqCloseRankingWindow)
        {
            m_ReqCloseRankingWindow = false;
            // The flag is cleared before ChangeState, so Stay does not see a stale close request.
            ChangeState(State.Stay);

            return;
        }
    }

    void StateRankingWindow_Exec()
    {
        // Each click flips the reward list. Starting from false, the first click opens it and sets
        // the flag true, and the second click closes it.
        if (m_IsClickRewardListButton)
        {
            if (m_IsOpenRewardList)
            {
                m_RankingUI.CloseRankingRewardWindow();
            }
            else
            {
                m_RankingUI.OpenRankingRewardWindow();
            }
            m_IsOpenRewardList = !m_IsOpenRewardList;
            m_IsClickRewardListButton = false;
            SoundManager.PlaySE("BUTTON_MAIN", false);
        }
    }

    void StateRankingWindow_Exit()
    {
        m_RankingUI.CloseRankingWindow();
    }

    // ランキングウィンドウ状態の処理
    void StateRankingWindow(SubState subState)
    {
        switch (subState)
        {
            case SubState.Init:

                StateRankingWindow_Init();
                break;

            case SubState.Check:
                
                StateRankingWindow_Check();
                break;

            case SubState.Exec:
                StateRankingWindow_Exec();
                break;

            case SubState.Exit:
                StateRankingWindow_Exit();
                break;
        }
    }
    
    // 待機中状態の処理の遷移チェック
    void StateStay_Check()
    {
        // 初期化が終わっていないので処理しない
        if (!m_IsInitialized)
            return;

        // ランキングウィンドウオープン時
        if (m_ReqOpenRankingWindow)
        {
            // A finished event the player entered goes to the result screen first, whatever the
            // entry-window flag says.
            if (RankingManager.entryEventID != -1 && RankingManager.isEntryEventFinished)
            {
                // 遷移
                ChangeState(State.RankingResult);
                m_ReqOpenRankingWindow = false;
                return;
            }


            // 最初だけ開く（前回ランキングウィンドウを開いたかどうかはPlayerPrefsに保存してある）
            if (!m_IsOpendEntryRankingWindow)
            {
                // The entry window is shown only while m_IsOpendEntryRankingWindow is false.
                ChangeState(State.EntryRanking);
                m_ReqOpenRankingWindow = false;
            }
            else
            {
                // ランキングウィンドウの処理へ移行
                ChangeState(State.RankingWindow);
                m_ReqOpenRankingWindow = false;
            }
        }
        else if (RankingManager.entryEventID == -1 && m_RankingInit)
        {
            // Reached only when the player holds no entry. The coroutine keeps polling until an
            // event opens.
            m_RankingInit = false;
            StateRanking_Init();
        }
    }

    IEnumerator RankingInit()
    {
        // The loop repeats GetIsEventOpen until an event opens, so after a reward is claimed the
        // screen waits here for the next event.
        while (!RankingManager.isEventOpen)
        {
            // When focus is not GAME, this delays the poll by one frame and then still sends the
            // request.
            if (TouchManager.GetFocus() != TouchManager.Focus.GAME)
            {
                yield return null;
            }

            RankingManager.GetIsEventOpen();

            while (RankingManager.isAccess)
            {
                // While a request is pending, isAccess is rechecked every 10 seconds instead of
                // every frame.
                yield return new WaitForSeconds(10f);
            }
        }

        if (RankingManager.isEventOpen && RankingManager.entryEventID == -1)
        {
            RankingManager.EntryRanking();

            while (RankingManager.isAccess)
                yield return null;

            RankingManager.GetEventRemainigTime();
            while (RankingManager.isAccess)
                yield return null;

            RankingManager.GetRewardMastList();
            while (RankingManager.isAccess)
                yield return null;

            // The button is shown or hidden only when UserID is zero or more. The marker is
            // cleared because the new entry has no result yet.
            if (ServiceMng.UserID() >= 0)
            {
                m_RankingButton.gameObject.SetActive(RankingManager.isEventOpen);
                Transform ef = Util.Find(m_RankingButton.transform, "ef");
                if (ef != null)
                    ef.gameObject.SetActive(false);
            }

            // Only the in-memory flag is reset, so this session's next open shows the new event's
            // entry window. The PlayerPrefs key keeps its value.
            m_IsOpendEntryRankingWindow = false;
            // Re-arms the Stay check so it can start RankingInit again once entryEventID is back
            // to -1.
            m_RankingInit = true;
        }
    }

    void StateRanking_Init()
    {
        StartCoroutine(RankingInit());
    }
    
    // 待機中状態の処理の実行
    void StateStay_Exec()
    {
        // 初期化が終わっていないので処理しない
        if (!m_IsInitialized)
            return;

        // ランキング結果を取得できると「！」を表示する
        if (RankingManager.isEntryEventFinished)
        {
            // While the result is available, this runs every frame and keeps the "!" marker on.
            Transform ef = Util.Find(m_RankingButton.transform, "ef");
            if (ef != null)
                ef.gameObject.SetActive(true);
        }
    }

    // 待機中状態の処理
    void StateStay(SubState subState)
    {
        switch (subState)
        {
            case SubState.Init:
                // 特にない
                break;

            case SubState.Check:
                StateStay_Check();
                break;

            case SubState.Exec:
                StateStay_Exec();
                break;

            case SubState.Exit:
                // 未使用
                break;
        }
    }

    IEnumerator RankingResultInit()
    {
        LoadingUIMgr.Instance().OpenIndicator(0);

        // 状態初期化状態をオフに
        m_IsStateInitialized = false;

        // Update, list fetch and reward fetch run in order. An error after any of them stops the
        // sequence through rankingError.
        RankingManager.UpdateRanking();
        while (RankingManager.isAccess)
            yield return null;

        // 通信エラーが発生したら終わり
        if (RankingManager.isError)
        {
            rankingError();
            yield break;
        }

        // ランキング一覧の取得
        RankingManager.GetRankingInfoList();
        while (RankingManager.isAccess)
            yield return null;

        // 通信エラーが発生したら終わり
        if (RankingManager.isError)
        {
            rankingError();
            yield break;
        }

        // 報酬一覧の取得
        RankingManager.GetReward();
        while (RankingManager.isAccess)
            yield return null;

        // 通信エラーが発生したら終わり
        if (RankingManager.isError)
        {
            rankingError();
            yield break;
        }

        // ランキング結果ウィンドウを開く
        m_RankingUI.OpenRankingResultWindow();

        // ボタンにイベントハンドラ登録
        Transform resultWindow = Util.Find(m_RankingUI.transform, "uig_ranking_ result");
        Button getRewardButton = Util.Find(resultWindow, "btn0").GetComponent<Button>();
        // This button only raises m_ReqGetReward, which StateRankingResult_Check turns into the
        // GetReward state.
        getRewardButton.onClick.AddListener(OnClickGetReward);

        m_IsStateInitialized = true;
        LoadingUIMgr.Instance().CloseIndicator();

        // The jingle plays only after the result window and its button are ready.
        SoundManager.PlaySE("JINGLE_RANKING_RESULT", false);
        SoundManager.Mutetimeset();
    }

    void StateRankingResult_Init()
    {
        StartCoroutine(RankingResultInit());
    }

    void StateRankingResult_Check()
    {
        // 状態遷移処理が終わっていないので何もしない
        if (!m_IsStateInitialized)
            return;

        // 報酬取得状態にする
        if (m_ReqGetReward)
        {
            // Leaving RankingResult runs its Exit, which closes the result window before the
            // rewards are granted.
            ChangeState(State.GetReward);
            m_ReqGetReward = false;
        }
    }
    
    void StateRankingResult_Exit()
    {
        m_RankingUI.CloseRankingResultWindow();
    }

    // ランキング順位結果時の状態処理
    void StateRankingResult(SubState subState)
    {
        switch (subState)
        {
            case SubState.Init:

                StateRankingResult_Init();
                break;

            case SubState.Check:

                StateRankingResult_Check();
                break;

            case SubState.Exec:

                break;

            case SubState.Exit:

                StateRankingResult_Exit();
                break;
        }
    }

    // 報酬ウィンドウからコイン獲得
    void GetRewardCoin()
    {
        // Sums coinNum over every reward entry and pays it out in one call. For example, entries
        // of 100 and 50 give Jackpot(150), and an empty list gives Jackpot(0).
        List<EventRewardCoinMast> rewardCoinList = RankingManager.rewardCoin;
        int coin = 0;
        for(int i = 0; i < rewardCoinList.Count; i++)
        {
            coin += rewardCoinList[i].coinNum;
        }
        // ここでコインのゲット処理
        ShowerMng.Jackpot(coin);
    }

    // 報酬ウィンドウから報酬獲得
    void GetRewardMonster()
    {
        // For each reward entry, monsterNum monsters of that rarity are drawn from the monster
        // table.
        List<EventRewardMonsterMast> rewardMonsterList = RankingManager.rewardMonster;
        Transform gameUI = Util.Find(m_GameUICanvas.transform, "GameUI");

        for (int rewardListNum = 0; rewardListNum < rewardMonsterList.Count; rewardListNum++)
        {
            int rewardRarity = rewardMonsterList[rewardListNum].rarity;         // 獲得するモンスターレアリティ        
            int rewardNum = rewardMonsterList[rewardListNum].monsterNum;        // 獲得するモンスター数

            // マスタから対象レアリティのモンスターはどれがあるか確認
            List<int> findRarityMonsterList = MonsterTbl.Instance.GetRarityList(rewardRarity);

            for (int i = 0; i < rewardMonsterList[rewardListNum].monsterNum; i++)
            {
                // 対象レアリティのモンスターリストからランダムで1つ選ぶ
                int listIndex = Random.Range(0, findRarityMonsterList.Count);
                int monsterId = findRarityMonsterList[listIndex];

                // Each draw requests a single copy of the chosen monster.
                MonsterStatus.ReqMonster(new CryptInt(monsterId), new CryptInt(1));
            }
        }
    }


    IEnumerator GetRewardInit()
    {
        // 状態初期化状態をオフに
        m_IsStateInitialized = false;
        
        // Coins and monsters are granted locally before NotifyGetReward and ExitRanking are sent
        // to the server.
        RankingManager.SetForceReward();

        GetRewardCoin();                // 報酬をもらう（今はコイン）

        GetRewardMonster();             // 報酬をもらう（今はモンスター）

        RankingManager.NotifyGetReward();

        // 受け取ったフラグを立てる処理
        // ランキング順位参加者に「確認したよ」と連絡する
        while (RankingManager.isAccess)
            yield return null;

        // 通信エラーが発生したら終わり
        if (RankingManager.isError)
        {
            rankingError();
            yield break;
        }

        // 最終退会
        RankingManager.ExitRanking();
        while (RankingManager.isAccess)
            yield return null;

        // 通信エラーが発生したら終わり
        if (RankingManager.isError)
        {
            rankingError();
            yield break;
        }

        // 退会できた
        if (RankingManager.error == eNetworkError.Success)
        {
            // Only a successful exit saves, hides the button and ends this state. Resetting
            // entryEventID to -1 lets StateStay_Check start RankingInit for the next event.
            LocalFileMng.Save();
            m_RankingButton.gameObject.SetActive(false);

            m_IsStateInitialized = true;
            RankingManager.entryEventID = -1;
            RankingManager.groupID = -1;
        }
    }

    // 報酬取得時の状態初期化
    void StateGetReward_Init()
    {
        StartCoroutine(GetRewardInit());
    }

    // ランキング報酬取得時のメインの状態をチェック
    void GetRankingReward_Check()
    {
        // 状態遷移処理に時間がかかるのでフラグで見る
        // 遷移処理の終了で次の状態（待機中に戻る）へ遷移
        if(m_IsStateInitialized)
        {
            // Once GetRewardInit finishes, the state returns to Stay. GetReward has no Exit step.
            ChangeState(State.Stay);
        }
    }

    // 報酬取得時の状態処理
    void StateGetReward(SubState subState)
    {
        switch (subState)
        {
            case SubState.Init:
                StateGetReward_Init();
                break;

            case SubState.Check:
                GetRankingReward_Check();
                break;

            case SubState.Exec:
                // 未使用
                break;

            case SubState.Exit:
                // 未使用
                break;
        }
    }

    // ボタンイベント
    
    // ランキングウィンドウを開く
    void OnClickOpenWindow()
    {
        // Opening is allowed only from GAME or RANKINGSTART focus. Switching the focus to
        // RANKINGSTART is what makes the back-button checks in ExecState apply.
        if(TouchManager.GetFocus() == TouchManager.Focus.GAME || TouchManager.GetFocus() == TouchManager.Focus.RANKINGSTART)
        {
            TouchManager.ChangeFocus(TouchManager.Focus.RANKINGSTART);
            m_ReqOpenRankingWindow = true;

            SoundManager.PlaySE("BUTTON_MAIN", false);
        }
    }

    // ランキングウィンドウを閉じる
    void OnClickCloseWindow()
    {
        // Focus is handed back to the game as soon as close is clicked. The window itself is
        // closed later, by the state's Exit.
        TouchManager.ChangeFocus(TouchManager.Focus.GAME);
        m_ReqCloseRankingWindow = true;

        SoundManager.PlaySE("BUTTON_MAIN", false);
    }    

    // 報酬を取得する
    void OnClickGetReward()
    {
        // Focus returns to the game straight away. The claim itself runs in the GetReward state.
        TouchManager.ChangeFocus(TouchManager.Focus.GAME);
        m_ReqGetReward = true;
    }

    // 報酬リストウィンドウを開く or 閉じる
    void OnClickRewardList()
    {
        m_IsClickRewardListButton = true;
    }

    /// <summary>
    /// 通信エラー発生で「待機中」にする
    /// </summary>
    void rankingError()
    {
        //エラー時ブロック解除
        TouchManager.ChangeFocus(TouchManager.Focus.GAME);
        // m_CurState is set directly instead of through ChangeState, so the failed state's Exit
        // and Stay's Init do not run. Setting m_IsStateInitialized true means that later Check
        // steps are not blocked.
        LoadingUIMgr.Instance().CloseIndicator();
        m_IsStateInitialized = true;
        m_CurState = State.Stay;
    }
}
