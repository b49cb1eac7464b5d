/*
 * Debug screen for the ranking service: it wires optional buttons to RankingManager calls and each
 * frame rebuilds which panels are visible, plus a status text, from RankingManager's static state.
 * A userID or entryEventID of -1 means no user or no event entry. Most actions are skipped while
 * RankingManager.isAccess is true. The dummy-user button reads a bundled name list, gives each
 * name a random point value and posts them in batches of 100 through WebAct coroutines.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RankingTest : MonoBehaviour
{
    public Canvas debugCanvas;
    public Canvas rankingViewCanvas;
    public Canvas eventBonusInfoViewCanvas;
    public GameObject createUserInfo;
    public GameObject deleteData;
    public GameObject back;
    public GameObject userInfo;
    public GameObject entryRanking;
    public GameObject finishRanking;
    public GameObject rankingUI;
    public GameObject createDummyUser;

    private bool m_IsOpenRankingView = false;
    private RankingUI m_RankingUI;

    private void Start()
    {
        // Each button is wired only when its object is assigned in the Inspector; the Button is
        // taken from the object's children.
        if (createUserInfo != null)
        {
            Button button = createUserInfo.GetComponentInChildren<Button>();
            button.onClick.AddListener(OnClickCreateUserInfo);
        }

        if (deleteData != null)
        {
            Button button = deleteData.GetComponentInChildren<Button>();
            button.onClick.AddListener(OnClickDeleteData);
        }

        if (back != null)
        {
            Button button = back.GetComponentInChildren<Button>();
            button.onClick.AddListener(OnClickBack);
        }

        if (entryRanking != null)
        {
            Button button = entryRanking.GetComponentInChildren<Button>();
            button.onClick.AddListener(OnClickEnrtyRankingButton);
        }

        if (finishRanking != null)
        {
            Button button = finishRanking.GetComponentInChildren<Button>();
            button.onClick.AddListener(OnClickFinishRanking);
        }

        if (createDummyUser != null)
        {
            Button button = createDummyUser.GetComponentInChildren<Button>();
            button.onClick.AddListener(OnClickCreateDummyUser);
        }
    }

    private void Update()
    {
        // Example: userID 5 with entryEventID -1 hides createUserInfo and shows deleteData and
        // entryRanking, and the block below hides finishRanking; once an entry exists,
        // entryRanking and finishRanking swap.
        bool isCreateUser = (RankingManager.userID != -1) ? true : false;
        createUserInfo.SetActive(!isCreateUser);
        deleteData.SetActive(isCreateUser);
        entryRanking.SetActive(isCreateUser);
        finishRanking.SetActive(isCreateUser);

        if (isCreateUser == true)
        {
            bool isEntryRanking = (RankingManager.entryEventID != -1) ? true : false;
            entryRanking.SetActive(!isEntryRanking);
            finishRanking.SetActive(isEntryRanking);
        }

        if (userInfo != null)
        {
            string info = "UserID : " + RankingManager.userID + "\n"
                        + "Name : " + RankingManager.userName + "\n";

            // The status lines read ranking in progress or not held, then for an entered event
            // finished or participating, followed by the point total.
            info += (RankingManager.isEventOpen) ? "ランキング開催中\n" : "ランキング未開催\n";

            if (RankingManager.entryEventID != -1)
            {
                if (RankingManager.isEntryEventFinished == true)
                    info += "ランキング終了\n";
                else
                    info += "ランキング参加中\n";
                info += "Point : " + RankingManager.point;
            }

            Text text = userInfo.GetComponentInChildren<Text>();
            text.text = info;
        }
    }

    void AddRankingPoint(int point)
    {
        RankingManager.AddPoint(point);
        RankingManager.SendPoint();
    }

    void OnClickCreateUserInfo()
    {
        // Ignored while RankingManager.isAccess is true, and no user is created when the input
        // field is empty.
        if (RankingManager.isAccess == true)
            return;
        InputField inputField = createUserInfo.GetComponentInChildren<InputField>();
        if (string.IsNullOrEmpty(inputField.text) == false)
        {
            RankingManager.CreateUser(inputField.text);
        }
    }

    void OnClickUpdateRankingGroup()
    {
        if (RankingManager.isAccess == true)
            return;

        RankingManager.UpdateRanking();
    }

    void OnClickEnrtyRankingButton()
    {
        if (RankingManager.isAccess == true)
            return;

        RankingManager.EntryRanking();
    }

    void OnClickFinishRanking()
    {
        if (RankingManager.isAccess == true)
            return;

        RankingManager.ExitRanking();
        // Removes the EntryWindowOpen preference together with the ranking entry;
        // OnClickDeleteData does the same.
        PlayerPrefs.DeleteKey("EntryWindowOpen");
    }

    void OnClickDeleteData()
    {
        // Not guarded by isAccess, unlike the other actions; createUserInfo is shown at once,
        // before Update re-evaluates userID.
        RankingManager.DeleteSaveData();
        PlayerPrefs.DeleteKey("EntryWindowOpen");
        createUserInfo.SetActive(true);
    }

    void OnClickBack()
    {
        SceneManager.LoadScene("MainGame");
    }

    private class DummyUserName
    {
        public string name;
    }

    private class DummyUserNameList
    {
        public List<DummyUserName> list;
    }

    private class DummyUserInfo
    {
        public string name;
        public float point;
    }

    private class DummyUserInfoList
    {
        public DummyUserInfoList()
        {
            list = new List<DummyUserInfo>();
        }
        public List<DummyUserInfo> list;
    }

    IEnumerator CreateDummyUser(DummyUserInfoList infoList)
    {    
        // An empty batch sends nothing; this happens when the name count is an exact multiple of
        // 100.
        if (infoList.list.Count == 0) yield break;
        // Serialization happens before the first yield, and StartCoroutine runs a coroutine up to
        // its first yield immediately, so the caller may clear the list right after starting it.
        string json = JsonWrapper.ToJson(infoList);
        WebAct web = WebAct.Create();
        web.SetURL("v0/Game/CreateDummyUser.php");
        web.AddField("InfoList", json);
        web.StartAccess(null);
        // Waits one frame before polling, then checks IsAccess each frame until the request ends,
        // and finally destroys the WebAct object.
        yield return null;
        while (web.IsAccess())
            yield return null;

        Destroy(web.gameObject);
    }

    void OnClickCreateDummyUser()
    {
        TextAsset dummyUsers = Resources.Load<TextAsset>("DummyUserNameList");

        int count = 0;

        if (dummyUsers == null)
        {
            return;
        }

        DummyUserNameList list = JsonWrapper.ToObject<DummyUserNameList>(dummyUsers.text);

        DummyUserInfoList infoList = new DummyUserInfoList();
        for (int i = 0; i < list.list.Count; ++i)
        {
            DummyUserInfo info = new DummyUserInfo();
            info.name = list.list[i].name;
            // Random point between 1 and 20 for each name.
            info.point = UnityEngine.Random.Range(1.0f, 20.0f);
            infoList.list.Add(info);
            count++;
            // Example: 250 names post batches of 100 and 100 here, then the final call below posts
            // the remaining 50.
            if (count % 100 == 0)
            {
                StartCoroutine(CreateDummyUser(infoList));
                infoList.list.Clear();
            }
        }

        StartCoroutine(CreateDummyUser(infoList));
    }
}
