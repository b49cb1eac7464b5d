/*
 * Keeps the player's event-ranking state and talks to the ranking server through a single WebAct
 * request at a time. A persistent singleton fills in the user from the local save, checks whether
 * an event is open and fetches an XOR key that decodes the bonus table and ranking points and
 * encodes the points it sends. Every request follows the same pattern: a static starter checks the
 * isAccess flag and its preconditions, a coroutine creates the WebAct, polls it until done and
 * parses the JSON reply, and OnAccessEnd releases the request. Callers chain steps by polling
 * isAccess after each starter, as LoadSaveData and EntryRankingCoroutine do. Points build up
 * locally through AddPoint with a team bonus, and the shown ranking mixes server users with
 * generated dummy users.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Random = UnityEngine.Random;


public class RankingManager : MonoBehaviour
{
    /// <summary>
    /// XORed with the key the server returns to get m_EncryptKey; it is also passed to the
    /// NetCryptInt that holds the points.
    /// </summary>
    const int DECRYPT_KEY = 543210;

    /// <summary>
    /// Prefix for every request path; each coroutine appends its own script name to it.
    /// </summary>
    const string DIR_NAME = "Game/";

    const string USER_ID_SAVE_KEY = "UserID";
    const string USER_NAME_SAVE_KEY = "UserName";
    const string EVENT_ID_SAVE_KEY = "EventID";
    const string RANKING_GROUP_ID_SAVE_KEY = "GroupID";
    const string RANKING_POINT_SAVE_KEY = "Point";

    /// <summary>
    /// When the server returns more users than this, the dummy users keep the points they had
    /// instead of advancing.
    /// </summary>
    const int RankingUserMax = 1000;

    /// <summary>
    /// The single live manager; static accessors read through it, and most of them fail if no
    /// manager has been created yet.
    /// </summary>
    static RankingManager m_Instance;

    /// <summary>
    /// The one in-flight request. All coroutines share it, so a second request must not start until
    /// OnAccessEnd has cleared it.
    /// </summary>
    WebAct m_Web;

    RankingUserInfo m_UserInfo;
    /// <summary>
    /// XOR key for server values. It stays 0 until GetEncryptKeyCoroutine succeeds, and
    /// GetEventBonusMastCoroutine checks for that 0.
    /// </summary>
    int m_EncryptKey;

    /// <summary>
    /// Server users plus dummies, sorted by points and ranked by CalcRankingInfo; null until the
    /// first successful fetch.
    /// </summary>
    List<RankingInfo> m_RankingInfoList;
    NetCryptInt m_RankingPoint;

    /// <summary>
    /// Every known server user; GetUserName uses it for ids below 100000000.
    /// </summary>
    List<RankingUserInfo> m_UserInfoList;
    /// <summary>
    /// Built once from the dummy table and reused, so the dummy points keep advancing between
    /// fetches.
    /// </summary>
    List<DummyUserInfo> m_DummyUserInfoList;

    /// <summary>
    /// Length of an event (22 h 59 min). Subtracting the remaining time from it gives the elapsed
    /// minutes that drive the dummy points.
    /// </summary>
    TimeSpan m_EventTotalTime = new TimeSpan(22, 59, 0);
    /// <summary>
    /// Far-future end time used whenever no event end is known, so the clock in Update never marks
    /// the event as over.
    /// </summary>
    DateTime m_EventEndTime = new DateTime(2999, 12, 31, 23, 59, 00);

    /// <summary>
    /// Once set, it stays set until ExitRanking, the end of EntryRankingCoroutine or
    /// CheckRewardCoroutine clears it.
    /// </summary>
    bool m_IsEntryEventFinished;

    List<EventBonusMast> m_EventBonusList;

    /// <summary>
    /// True from the start of a request until OnAccessEnd. Every starter except GetReward returns
    /// without doing anything while it is set.
    /// </summary>
    bool m_IsAccess;
    /// <summary>
    /// Last "Reward" flag from CheckEventReward.
    /// </summary>
    bool m_CheckReward;
    public static bool isAccess { get { return m_Instance.m_IsAccess; } }

    // Before the first MainGame makes the manager (a request's error dialog on the title reads
    // these), they answer no user, no entry, no event.
    public static int userID { get { return m_Instance != null ? m_Instance.m_UserInfo.userID : -1; } }
    public static string userName { get { return m_Instance.m_UserInfo.userName; } }
    public static int entryEventID
    {
        get { return m_Instance != null ? m_Instance.m_UserInfo.entryEventID : -1; }
        set { m_Instance.m_UserInfo.entryEventID = value; }
    }

    public static int groupID
    {
        get { return m_Instance.m_UserInfo.groupID; }
        set { m_Instance.m_UserInfo.groupID = value; }
    }

    public static List<RankingInfo> rankingInfoList { get { return m_Instance.m_RankingInfoList; } }

    public static bool isEntryEventFinished { get { return m_Instance != null && m_Instance.m_IsEntryEventFinished; } }

    public static int point { get { return m_Instance.m_RankingPoint.val; } }

    public static NetCryptInt RankingPointCrypt
    {
        get
        {
            if (m_Instance != null)
                return m_Instance.m_RankingPoint;
            return new NetCryptInt(0, 0, "abc");
        }
        set
        {
            if (m_Instance != null)
                m_Instance.m_RankingPoint = value;
        }
    }

    public static float bonusRate { get { return m_Instance.CalcPointBonusRate(); } }
    public static List<EventBonusMast> eventBonusList { get { return m_Instance.m_EventBonusList; } }

    public static RankingInfo myRankingInfo
    {
        get
        {
            if (m_Instance.m_RankingInfoList == null)
                return null;

            // Finds this user's own row; returns null before GetRankingInfoList has filled the
            // list or when the user is not in it.
            return m_Instance.m_RankingInfoList.Find(x => x.userID == m_Instance.m_UserInfo.userID);
        }
    }

    string input;

    /// <summary>
    /// イベント終了までの残り時間？
    /// </summary>
    TimeSpan m_EventRemainingTime;

    bool m_IsEventOpen;

    List<EventRewardCoinMast> m_RewardCoinList;
    List<EventRewardMonsterMast> m_RewardMonsterList;

    eNetworkError m_Error;

    List<EventRewardMast> m_AllRewardMastList;
    List<EventRewardCoinMast> m_AllRewardCoinList;
    List<EventRewardMonsterMast> m_AllRewardMonsterList;

    public static bool isError { get { return m_Instance.m_Error != eNetworkError.Success; } }
    public static eNetworkError error { get { return m_Instance.m_Error; } }

    public static DateTime eventEndTime { get { return m_Instance.m_EventEndTime; } }
    public static bool isEventOpen { get { return m_Instance != null && m_Instance.m_IsEventOpen; } }
    

    public static List<EventRewardCoinMast> rewardCoin { get { return m_Instance.m_RewardCoinList; } }

    public static List<EventRewardMonsterMast> rewardMonster { get { return m_Instance.m_RewardMonsterList; } }

    public static List<EventRewardMast> allRewardMastList { get { return m_Instance.m_AllRewardMastList; } }
    public static List<EventRewardCoinMast> allRewardCoinList { get { return m_Instance.m_AllRewardCoinList; } }
    public static List<EventRewardMonsterMast> allRewardMonsterList { get { return m_Instance.m_AllRewardMonsterList; } }

    /// <summary>
    /// The first instance becomes the singleton, survives scene loads and starts loading saved
    /// data; any later copy destroys itself.
    /// </summary>
    void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
            m_UserInfo = new RankingUserInfo();
            m_RankingPoint = new NetCryptInt(-10490, DECRYPT_KEY, "abcd");

            DontDestroyOnLoad(gameObject);
            StartCoroutine(LoadSaveData());
        }
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Each frame, while the player is in an event, compares the end time with the local clock and
    /// can mark the entered event as finished.
    /// </summary>
    void Update()
    {
        if (entryEventID != -1)
        {
            TimeSpan span = eventEndTime - System.DateTime.Now;
            int day = Math.Max(span.Days, 0);
            // Total remaining hours: 1 day and 3 hours gives 27. Negative parts are clamped to 0,
            // so a span that has passed reads as all zeros.
            int hour = day * 24 + Math.Max(span.Hours, 0);
            int minuits = Math.Max(span.Minutes, 0);
            int seconds = Math.Max(span.Seconds, 0);

            // サーバーが終了を返したら(SendPoint/UpdateRanking)時計で戻さない
            m_IsEntryEventFinished |= day <= 0 && hour <= 0 && minuits <= 0 && seconds <= 0;
        }
    }

    /// <summary>
    /// Runs the optional callback, copies the request's error into m_Error, destroys the WebAct
    /// object and clears the busy flag. When m_Web is already null, only the flag is cleared.
    /// </summary>
    void OnAccessEnd(System.Action onEnd = null)
    {
        if (onEnd != null)
            onEnd();

        if (m_Web != null)
        {
            m_Error = m_Web.GetError();
            Destroy(m_Web.gameObject);
            m_Web = null;
        }

        m_IsAccess = false;
    }

    /// <summary>
    /// Startup sequence. It waits for the local save, copies the user id and name, then runs the
    /// event-open check and the key fetch one after the other, waiting on isAccess between them.
    /// </summary>
    IEnumerator LoadSaveData()
    {
        //セーブファイル読み込み待ち
        while (!LocalFileMng.FileLoaded())
        {
            yield return null;
        }

        m_UserInfo.userID = ServiceMng.UserID();
        m_UserInfo.userName = ServiceMng.UserName();

        // The wait after each call keeps the next starter from being skipped because a request is
        // still busy.
        GetIsEventOpen();
        while (isAccess)
        {
            yield return null;
        }

        GetEncryptKey();
        while (isAccess)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Fetches the XOR key. If the request or the parse fails, m_EncryptKey keeps its previous
    /// value.
    /// </summary>
    IEnumerator GetEncryptKeyCoroutine()
    {
        m_Web = WebAct.Create();
        m_Web.SetURL(DIR_NAME + "GetEncryptKey.php");

        m_IsAccess = true;
        m_Web.StartAccessOffError();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);

                m_EncryptKey = JsonWrapper.ToInt(json["Key"]);
                // Example: a received 543211 gives 543211 ^ 543210 = 1.
                m_EncryptKey = m_EncryptKey ^ DECRYPT_KEY;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Json error : " + e);
            }
        }

        OnAccessEnd();
    }

    void GetEncryptKey()
    {
        if (isAccess)
            return;

        StartCoroutine(GetEncryptKeyCoroutine());
    }

    /// <summary>
    /// Loads the per-monster bonus table for the entered event, fetching the XOR key first if it
    /// has not been fetched yet.
    /// </summary>
    IEnumerator GetEventBonusMastCoroutine()
    {
        if (m_EncryptKey == 0)
        {
            GetEncryptKey();
            while (isAccess)
                yield return null;
        }

        m_Web = WebAct.Create();
        m_Web.SetURL(DIR_NAME + "GetEventBonusMast.php");
        m_Web.AddField(EVENT_ID_SAVE_KEY, m_UserInfo.entryEventID);

        m_IsAccess = true;
        m_Web.StartAccessOffError();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);

                string text = json["EventBonusMast"].ToJson();
                m_EventBonusList = JsonWrapper.ToObject<List<EventBonusMast>>(text);

                // XOR is its own inverse, so applying the key again decodes each field the server
                // encoded.
                for (int i = 0; i < m_EventBonusList.Count; i++)
                {
                    m_EventBonusList[i].eventID ^= m_EncryptKey;
                    m_EventBonusList[i].monsterID ^= m_EncryptKey;
                    m_EventBonusList[i].pointBonusRate ^= m_EncryptKey;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Json error : " + e);
            }
        }

        OnAccessEnd();
    }

    /// <summary>
    /// Ignored while busy or when no event is entered, because the request sends the entered event
    /// id.
    /// </summary>
    public static void GetEventBonusMast()
    {
        if (isAccess)
            return;

        if (entryEventID == -1)
            return;

        m_Instance.StartCoroutine(m_Instance.GetEventBonusMastCoroutine());
    }

    /// <summary>
    /// Sums the bonus rates of the slot monsters, in hundredths, into a point multiplier. Example:
    /// rates 150 and 50 give 1.5 + 0.5 = 2.0, and an enabled sword adds 2, giving 4.0. With no
    /// event entered, or a finished one, the sum becomes 0, so only the sword bonus can apply.
    /// </summary>
    float CalcPointBonusRate()
    {
        float bonusRate = 0f;
        MonsterStatus.SInfo[] slot = MonsterStatus.GetSlotMonster();
        if (m_EventBonusList != null && slot != null)
        {
            for (int i = 0; i < slot.Length; i++)
            {
                int monsterID = slot[i].MonsterID.val;
                EventBonusMast bonus = m_EventBonusList.Find(x => x.monsterID == monsterID);
                if (bonus != null)
                {
                    bonusRate += (bonus.pointBonusRate / 100f);
                }
            }
        }

        //とりあえず入ってないと効果なしで
        if (entryEventID == -1 || isEntryEventFinished)
        {
            bonusRate = 0;
        }
        //ボーナス、剣６匹目！
        if (GimmickMng.IsSwordEnable())
            bonusRate += 2;
        // The result is at least 1: a sum of 0 becomes 1, and the sword alone gives 2. Any total
        // above 12 falls back to 1.
        bonusRate = Math.Max(1f, bonusRate);

        if (bonusRate > 12f)
            bonusRate = 1f;

        return bonusRate;
    }

    /// <summary>
    /// Registers a new user name. On success the returned id and name are stored in memory and in
    /// PlayerPrefs.
    /// </summary>
    IEnumerator CreateUserCoroutine(string name)
    {
        m_Web = WebAct.Create();
        m_Web.SetURL(DIR_NAME + "CreateUser.php");
        m_Web.SetAppendInfo(false);
        m_Web.AddField(USER_NAME_SAVE_KEY, name);

        m_IsAccess = true;
        m_Web.StartAccess();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);

                m_UserInfo.userID = JsonWrapper.ToInt(json[USER_ID_SAVE_KEY]);
                m_UserInfo.userName = JsonWrapper.ToString(json[USER_NAME_SAVE_KEY]);
                PlayerPrefs.SetInt(USER_ID_SAVE_KEY, m_UserInfo.userID);
                PlayerPrefs.SetString(USER_NAME_SAVE_KEY, m_UserInfo.userName);
                PlayerPrefs.Save();
            }
            catch (Exception e)
            {
                Debug.LogWarning("Json error : " + e);
            }
        }

        OnAccessEnd();
    }

    /// <summary>
    /// Only allowed while no user id exists yet, which stops a second account from being created.
    /// </summary>
    public static void CreateUser(string userName)
    {
        if (isAccess)
            return;

        if (userID != -1)
            return;

        m_Instance.StartCoroutine(m_Instance.CreateUserCoroutine(userName));
    }

    /// <summary>
    /// Joins a ranking group. On success it stores the event and group ids and saves the local
    /// file, then loads that event's bonus table and clears the finished flag.
    /// </summary>
    IEnumerator EntryRankingCoroutine()
    {
        m_Web = WebAct.Create();
        m_Web.SetAppendInfo(false);
        m_Web.SetURL(DIR_NAME + "EntryRankingGroup.php");

        m_Web.AddField(USER_ID_SAVE_KEY, userID);


        m_IsAccess = true;
        m_Web.StartAccess();

        yield return null;
        while (m_Web.IsAccess())
        {
            yield return null;
        }

        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);
                // If the reply cannot be parsed, the exception is swallowed and the ids stay -1,
                // so GetEventBonusMast below returns straight away.
                m_UserInfo.entryEventID = JsonWrapper.ToInt(json[EVENT_ID_SAVE_KEY]);
                m_UserInfo.groupID = JsonWrapper.ToInt(json[RANKING_GROUP_ID_SAVE_KEY]);
                LocalFileMng.Save();
            }
            catch (Exception)
            {

            }
        }

        // The request has to be released before GetEventBonusMast, otherwise its isAccess check
        // would skip it.
        OnAccessEnd();

        GetEventBonusMast();
        while (isAccess)
            yield return null;

        // Cleared last, after the bonus fetch, so the new entry starts as not finished.
        m_IsEntryEventFinished = false;
    }

    /// <summary>
    /// Needs a user, an open event and no current entry. Points are set to 0 before joining so the
    /// new event starts from zero.
    /// </summary>
    public static void EntryRanking()
    {
        if (isAccess)
            return;

        if (userID == -1)
            return;

        //イベント期間外ならだめ
        if (!isEventOpen)
            return;

        if (entryEventID != -1)
            return;

        //リセットして送る
        m_Instance.m_RankingPoint.val = 0;

        m_Instance.StartCoroutine(m_Instance.EntryRankingCoroutine());
    }

    /// <summary>
    /// Removes the saved ranking keys and resets the in-memory user, entry and group to their
    /// "none" values.
    /// </summary>
    public static void DeleteSaveData()
    {
        PlayerPrefs.DeleteKey(USER_ID_SAVE_KEY);
        PlayerPrefs.DeleteKey(USER_NAME_SAVE_KEY);
        PlayerPrefs.DeleteKey(EVENT_ID_SAVE_KEY);
        PlayerPrefs.DeleteKey(RANKING_GROUP_ID_SAVE_KEY);
        PlayerPrefs.DeleteKey(RANKING_POINT_SAVE_KEY);
        PlayerPrefs.Save();

        m_Instance.m_UserInfo.userID = -1;
        m_Instance.m_RankingPoint.val = -DECRYPT_KEY;

        m_Instance.m_UserInfo.userName = string.Empty;
        m_Instance.m_UserInfo.entryEventID = -1;
        m_Instance.m_UserInfo.groupID = -1;
    }

    /// <summary>
    /// Sends the current points encoded with the XOR key. If the server reports the event as
    /// finished, its point value replaces the local one and the finished flag is set.
    /// </summary>
    IEnumerator SendPointCoroutine()
    {
        m_Web = WebAct.Create();
        m_Web.SetAppendInfo(false);
        m_Web.SetURL(DIR_NAME + "UpdateRankingPoint.php");

        m_Web.AddField(USER_ID_SAVE_KEY, userID);
        m_Web.AddField(RANKING_POINT_SAVE_KEY, m_RankingPoint.val ^ m_EncryptKey);

        m_IsAccess = true;
        m_Web.StartAccessOffError();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);
                string text = json["IsFinished"].ToJson();
                // This can also set the flag to false, and that value is kept until Update next
                // checks the clock.
                m_IsEntryEventFinished = bool.Parse(text);

                if (m_IsEntryEventFinished)
                {
                    text = json[RANKING_POINT_SAVE_KEY].ToJson();
                    m_RankingPoint.val = int.Parse(text);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("SendPointCoroutine Json error : -----------------------------------" + e);
            }
        }


        OnAccessEnd();
    }

    /// <summary>
    /// Ignored while busy, after the entry has finished, or with no entry.
    /// </summary>
    public static void SendPoint()
    {
        if (isAccess)
            return;

        if (isEntryEventFinished)
            return;

        if (entryEventID == -1)
            return;

        m_Instance.StartCoroutine(m_Instance.SendPointCoroutine());
    }

    /// <summary>
    /// Same finished and points handling as SendPointCoroutine but with only the user id sent. It
    /// also stores the request error in m_Error and saves PlayerPrefs.
    /// </summary>
    IEnumerator UpdateRankingCoroutine()
    {
        m_Web = WebAct.Create();
        m_Web.SetAppendInfo(false);
        m_Web.SetURL(DIR_NAME + "UpdateRankingGroup.php");

        m_Web.SetAppendInfo(false);
        m_Web.AddField(USER_ID_SAVE_KEY, m_UserInfo.userID);

        m_IsAccess = true;
        m_Web.StartAccess();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        m_Error=m_Web.GetError();
        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);
                string text = json["IsFinished"].ToJson();
                m_IsEntryEventFinished = bool.Parse(text);

                if (m_IsEntryEventFinished)
                {
                    text = json[RANKING_POINT_SAVE_KEY].ToJson();
                    m_RankingPoint.val = int.Parse(text);
                }
            }
            catch (Exception e)
            {
                m_Error = eNetworkError.ConcreteTop;
                Debug.LogWarning("Json error : " + e);
            }
        }

        PlayerPrefs.Save();

        OnAccessEnd();
    }


    /// <summary>
    /// Requires both a user and an entered event.
    /// </summary>
    public static void UpdateRanking()
    {
        if (isAccess)
            return;

        if (userID == -1)
            return;

        if (entryEventID == -1)
            return;

        m_Instance.StartCoroutine(m_Instance.UpdateRankingCoroutine());
    }

    /// <summary>
    /// Downloads the group's rankings, decodes each point with the XOR key and rebuilds
    /// m_RankingInfoList together with the dummy users.
    /// </summary>
    IEnumerator GetRankingInfoListCoroutine()
    {
        m_Web = WebAct.Create();
        m_Web.SetURL(DIR_NAME + "GetRankingInfoList.php");
        m_Web.SetAppendInfo(false);

        m_Web.AddField(USER_ID_SAVE_KEY, userID);

        m_IsAccess = true;
        m_Web.StartAccess();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        m_Error = m_Web.GetError();
        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);
                string text = json["RankingInfoList"].ToJson();
                List<RankingInfo> userList = JsonWrapper.ToObject<List<RankingInfo>>(text);

                for (int i = 0; i < userList.Count; i++)
                {
                    userList[i].point ^= m_EncryptKey;
                }

                // Only runs after every point has been decoded; CalcRankingInfo sorts on the
                // decoded values.
                CalcRankingInfo(userList);
            }
            catch (Exception e)
            {
                m_Error = eNetworkError.ConcreteTop;
                Debug.LogWarning("Json error : " + e);
            }
        }

        OnAccessEnd();
    }

    public static void GetRankingInfoList()
    {
        if (isAccess)
            return;

        if (userID == -1)
            return;

        if (entryEventID == -1)
            return;

        m_Instance.StartCoroutine(m_Instance.GetRankingInfoListCoroutine());
    }

    /// <summary>
    /// Adds points only while entered in an unfinished event and only for positive amounts.
    /// Example: 100 held plus 30 at a rate of 1.5 gives 145.0, stored as 145. Fractions are cut off
    /// by the int cast.
    /// </summary>
    public static void AddPoint(int point)
    {
        if (entryEventID == -1)
            return;

        if (point <= 0)
            return;

        if (isEntryEventFinished)
            return;

        float bonusRate = m_Instance.CalcPointBonusRate();
        float result = m_Instance.m_RankingPoint.val+ (point * bonusRate);
        m_Instance.m_RankingPoint.val = (int)result;
    }

    /// <summary>
    /// Loads the full server user list. On success it also builds the dummy list once, so
    /// GetUserName can resolve both kinds of id.
    /// </summary>
    IEnumerator GetUserInfoCoroutine()
    {
        m_Web = WebAct.Create();
        m_Web.SetURL(DIR_NAME + "GetUserInfoList.php");

        m_IsAccess = true;
        m_Web.StartAccess();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        bool parseFailed = false;
        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);
                string text = json["UserInfoList"].ToJson();
                m_UserInfoList = JsonWrapper.ToObject<List<RankingUserInfo>>(text);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Json error : " + e);
                parseFailed = true;
            }
        }

        // On a parse failure the dummy list is left as it is.
        if (parseFailed)
        {
            OnAccessEnd();
            yield break;
        }

        OnAccessEnd();
        if (isError)
        {
            yield break;
        }

        // Runs only when the request succeeded. OnAccessEnd has already released m_Web, so the
        // later call only clears the flag again.
        if (m_DummyUserInfoList == null)
        {
            m_DummyUserInfoList = new List<DummyUserInfo>();
            m_DummyUserInfoList.AddRange(RankingDummyUser.Instance.GetUserInfoTbl());
        }

        OnAccessEnd();
        if (isError)
        {
            yield break;
        }
    }

    public static void GetUserInfoList()
    {
        if (isAccess)
            return;

        m_Instance.StartCoroutine(m_Instance.GetUserInfoCoroutine());
    }

    /// <summary>
    /// With no id given, it uses the player's own id. The id must be in the matching list, since
    /// the name is read straight from the Find result.
    /// </summary>
    public static string GetUserName(int userID = -1)
    {
        RankingManager mgr = m_Instance;

        string name = string.Empty;

        if (userID == -1)
            userID = mgr.m_UserInfo.userID;

        // Ids below 100000000 are server users; all others are looked up among the dummy users.
        if (userID < 100000000)
        {
            name = mgr.m_UserInfoList.Find(x => x.userID == userID).userName;
        }
        else
        {
            name = mgr.m_DummyUserInfoList.Find(x => x.UserID == userID).UserName;
        }

        return name;
    }

    /// <summary>
    /// Leaves the event locally without a request: it clears the entry and group, restores the
    /// far-future end time and resets the open and finished flags.
    /// </summary>
    public static void ExitRanking()
    {
        if (isAccess)
            return;

        if (entryEventID == -1)
            return;

        m_Instance.m_UserInfo.entryEventID = -1;
        m_Instance.m_UserInfo.groupID = -1;
        m_Instance.m_EventEndTime = new DateTime(2999, 12, 31, 23, 59, 00);

        m_Instance.m_IsEventOpen = false;
        m_Instance.m_IsEntryEventFinished = false;
    }

    /// <summary>
    /// Reads the remaining time as an "h:mm:ss" style string, converts it to a TimeSpan and sets
    /// the end time as the local time now plus that span.
    /// </summary>
    IEnumerator GetEventRemainigTimeCoroutine()
    {
        m_Web = WebAct.Create();
        m_Web.SetURL(DIR_NAME + "GetEventRemainingTime.php");

        m_Web.AddField(EVENT_ID_SAVE_KEY, entryEventID);

        m_IsAccess = true;
        m_Web.StartAccessOffError();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);
                string text = JsonWrapper.ToString(json["RemainingTime"]);

                //日付が1日と書ける問題を修正。なぜか24時間-Timespanで日が変更されないため自働で修正
                int hours = int.Parse(text.Substring(0, text.IndexOf(":")));
                // Hour counts of 24 or more are turned into days first. Example: "27:30:00" gives
                // 1 day and 3 hours.
                if (hours >= 24)
                {
                    int totalDays = hours / 24;
                    //iPhoneは0時始まりでTimespanは信頼できない時があるため
                    hours -= totalDays * 24;

                    // Keeps the text from the first colon on (":30:00") and rebuilds it as
                    // "1.3:30:00", which TimeSpan.Parse reads as days.hours:minutes:seconds.
                    text = text.Remove(0, text.IndexOf(":"));
                    text = totalDays + "." + hours + text;
                }
                m_EventRemainingTime = TimeSpan.Parse(text);

                m_EventEndTime = System.DateTime.Now.Add(m_EventRemainingTime);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Json error : " + e);
            }
        }

        OnAccessEnd();
    }

    public static void GetEventRemainigTime()
    {
        if (isAccess)
            return;

        if (entryEventID == -1)
            return;

        m_Instance.StartCoroutine(m_Instance.GetEventRemainigTimeCoroutine());
    }

    /// <summary>
    /// Asks the server whether an event is running. Without a valid service user id (below 0), the
    /// event is treated as closed whatever the reply says.
    /// </summary>
    IEnumerator GetIsEventOpenCoroutine()
    {
        m_Web = WebAct.Create();
        m_Web.SetURL(DIR_NAME + "IsEventOpen.php");

        m_IsAccess = true;
        m_Web.StartAccessOffError();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);

                string text = json["IsOpen"].ToJson();
                m_IsEventOpen = bool.Parse(text);

                if (ServiceMng.UserID() < 0)
                {
                    m_IsEventOpen = false;
                }

            }
            catch (Exception e)
            {
                Debug.LogWarning("Json error : " + e);
            }
        }

        OnAccessEnd();
    }

    public static void GetIsEventOpen()
    {
        if (isAccess)
            return;

        m_Instance.StartCoroutine(m_Instance.GetIsEventOpenCoroutine());
    }

    /// <summary>
    /// Asks whether the entered event has a reward waiting. If so, the player leaves the event
    /// locally, so the reward flow takes over from ranking.
    /// </summary>
    IEnumerator CheckRewardCoroutine()
    {
        m_Web = WebAct.Create();
        m_Web.SetURL(DIR_NAME + "CheckEventReward.php");
        m_Web.SetAppendInfo(false);

        m_Web.AddField(USER_ID_SAVE_KEY, userID);

        m_IsAccess = true;
        m_Web.StartAccessOffError();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                JsonData json = JsonWrapper.ToObject(m_Web.text);

                input = json["Reward"].ToJson();
                m_CheckReward = bool.Parse(input);
                // A reply of false leaves the entry and the end time unchanged.
                if (m_CheckReward)
                {
                    entryEventID = -1;
                    m_EventEndTime = new DateTime(2999, 12, 31, 23, 59, 00);
                    m_IsEntryEventFinished = false;
                }
            }
            catch (Exception)
            {
            }
        }
        else
        {
            // On a failed request the entry is kept, but the clock check is reset so the event is
            // not treated as finished.
            m_EventEndTime = new DateTime(2999, 12, 31, 23, 59, 00);
            m_IsEntryEventFinished = false;
        }

        OnAccessEnd();
    }

    public static void CheckReward()
    {
        if (isAccess)
            return;

        if (userID == -1)
            return;

        if (entryEventID == -1)
            return;

        m_Instance.StartCoroutine(m_Instance.CheckRewardCoroutine());
    }

    /// <summary>
    /// Refreshes the ranking status, then looks up coin and monster rewards by this user's current
    /// rank. GetRankingInfoList must already have put the user in m_RankingInfoList, or
    /// myRankingInfo is null.
    /// </summary>
    IEnumerator GetRewardCoroutine()
    {
        UpdateRanking();
        while (isAccess)
        {
            yield return null;
        }

        m_RewardCoinList = new List<EventRewardCoinMast>();
        // The lists are taken from the reward table for this rank, replacing the empty lists
        // created just before.
        m_RewardCoinList = RankingRewardTbl.Instance.GetEventRewardCoin(myRankingInfo.ranking);

        m_RewardMonsterList = new List<EventRewardMonsterMast>();
        m_RewardMonsterList = RankingRewardTbl.Instance.GetEventRewardMonster(myRankingInfo.ranking);

        OnAccessEnd();
    }

    /// <summary>
    /// It has no isAccess check; if a request is busy, UpdateRanking returns and the wait in the
    /// coroutine covers the running request.
    /// </summary>
    public static void GetReward()
    {
        if (userID == -1)
            return;

        if (entryEventID == -1)
            return;

        m_Instance.StartCoroutine(m_Instance.GetRewardCoroutine());
    }

    /// <summary>
    /// Sets the reward lists at once, with no server call, from the rank already in
    /// m_RankingInfoList.
    /// </summary>
    public static void SetForceReward()
    {
        m_Instance.m_RewardCoinList = new List<EventRewardCoinMast>();
        m_Instance.m_RewardCoinList = RankingRewardTbl.Instance.GetEventRewardCoin(myRankingInfo.ranking);

        m_Instance.m_RewardMonsterList = new List<EventRewardMonsterMast>();
        m_Instance.m_RewardMonsterList = RankingRewardTbl.Instance.GetEventRewardMonster(myRankingInfo.ranking);
    }

    /// <summary>
    /// Tells the server the reward was received and, on success, clears the reward lists so they
    /// are not handed out again.
    /// </summary>
    IEnumerator NotifyGetRewardCoroutine()
    {
        m_Web = WebAct.Create();
        m_Web.SetAppendInfo(false);
        m_Web.SetURL(DIR_NAME + "NotifyGetEventReward.php");

        m_Web.AddField(USER_ID_SAVE_KEY, userID);

        m_IsAccess = true;
        m_Web.StartAccess();

        yield return null;

        while (m_Web.IsAccess())
        {
            yield return null;
        }

        if (m_Web.GetError() == eNetworkError.Success)
        {
            try
            {
                m_RewardCoinList = null;
                m_RewardMonsterList = null;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Json error : " + e);
            }
        }

        OnAccessEnd();
    }

    public static void NotifyGetReward()
    {
        if (isAccess)
            return;

        if (userID == -1)
            return;

        if (entryEventID == -1)
            return;

        m_Instance.StartCoroutine(m_Instance.NotifyGetRewardCoroutine());
    }

    /// <summary>
    /// Loads every reward table from the local RankingRewardTbl with no network request; the
    /// opening OnAccessEnd only clears the busy flag.
    /// </summary>
    IEnumerator GetRewardMastListCotoutine()
    {
        OnAccessEnd();
        m_AllRewardMastList = new List<EventRewardMast>();
        m_AllRewardMastList.AddRange(RankingRewardTbl.Instance.GetRewardMast());

        m_AllRewardCoinList = new List<EventRewardCoinMast>();
        m_AllRewardCoinList.AddRange(RankingRewardTbl.Instance.GetRewardCoin());

        m_AllRewardMonsterList = new List<EventRewardMonsterMast>();
        m_AllRewardMonsterList.AddRange(RankingRewardTbl.Instance.GetRewardMonster());

        yield return null;
    }

    public static void GetRewardMastList()
    {
        if (isAccess)
            return;

        m_Instance.StartCoroutine(m_Instance.GetRewardMastListCotoutine());
    }

    /// <summary>
    /// Builds the displayed ranking from the server users and every dummy user, sorted by points
    /// from high to low, with ranks starting at 1.
    /// </summary>
    void CalcRankingInfo(List<RankingInfo> userlist)
    {
		// Elapsed event time. With 10 hours remaining, 22:59 - 10:00 = 12:59, which is 779
		// minutes.
		TimeSpan spanEventTime = m_EventTotalTime - m_EventRemainingTime;
        

        if (m_DummyUserInfoList == null)
        {
            m_DummyUserInfoList = new List<DummyUserInfo>();
            m_DummyUserInfoList.AddRange(RankingDummyUser.Instance.GetUserInfoTbl());
        }
        m_RankingInfoList = new List<RankingInfo>();

        // Keeps the low two bits of the event id, so for a non-negative id the dummy point pattern
        // is chosen from 0 to 3.
        int type = m_UserInfo.entryEventID & 3;
        
        // Clamped at 0 so a remaining time longer than the event length cannot give the dummies
        // negative progress.
        float time = (float)spanEventTime.TotalMinutes;
        if(time <= 0)
        {
            time = 0;
        }
		if (userlist.Count <= RankingUserMax)
		{
		    for (int i = 0; i < m_DummyUserInfoList.Count; i++)
		    {
		        m_DummyUserInfoList[i].UpdatePoint(type, time);
		    }
		}

        //仮入り
        for (int i = 0; i < userlist.Count; i++)
        {
            m_RankingInfoList.Add(userlist[i]);
        }
        for (int i = 0; i < m_DummyUserInfoList.Count; i++)
        {
            m_RankingInfoList.Add(m_DummyUserInfoList[i].GetRankingInfo());
        }

        // Highest points first. Users with equal points get different consecutive ranks, in
        // whatever order the sort leaves them.
        m_RankingInfoList.Sort((a, b) => { return b.point - a.point; });
        for (int i = 0; i < m_RankingInfoList.Count; i++)
        {
            m_RankingInfoList[i].ranking = i + 1;
        }
    }
}
