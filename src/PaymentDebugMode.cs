/*
 * Debug panel that reads and toggles PaymentManager's debug settings: overall debug mode, forced
 * start codes, forced purchase results, forced POST error codes and receipt deletion. Start finds
 * each control by GameObject name, fills the POST dropdown from DropText and syncs every label and
 * value from PaymentManager. Most handlers write one setting and then call UpdateText, so the
 * panel matches the stored state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PaymentDebugMode : MonoBehaviour
{
    private bool isEnd = false;

    public Button AllDebugFlgBtn;
    public Button StartDebugFlgBtn;
    public Dropdown StartDebugDropdown;
    public GameObject AllDebugTextObj;
    public Button ResultDebugFlgBtn;
    public Dropdown ResultDebugDropdown;
    public Button PostDebugFlgBtn;
    public Dropdown PostDebugDropdown;
    public Toggle RecieptDebugDeleteToggle;
    public Button AllRecieptDeleteBtn;

    /// <summary>
    /// Each label must equal a PaymentInterface.ErrorCode member name, because PostValueChanged
    /// parses it with Enum.Parse; the dropdown index is the array index.
    /// </summary>
    string[] DropText = new string[]{  "NO_ERROR", 
		"NOT_GAME_ID",
		"NOT_PRODUCT_ID",
		"NOT_SAVE_START", 
		"NOT_PAYMENT_LIMIT",
		"NOT_TID",
		"NOT_MATCH_PRODUCTID",
		"NOT_BUNDLEID_RECEIPT",
		"NOT_PRODUCTID_RECEIPT",
		"FAILED_TO_VERIFY",
		"IN_VERIFICATION"};

    void Start()
    {
        // The lookups by name overwrite any inspector references; a missing object makes Find
        // return null, and GetComponent then throws.
        AllDebugFlgBtn = GameObject.Find("AllDebugBtn").GetComponent<Button>();
        StartDebugFlgBtn = GameObject.Find("StartDebugFlgBtn").GetComponent<Button>();
        StartDebugDropdown = GameObject.Find("StartDebugDropdown").GetComponent<Dropdown>();
        AllDebugTextObj = GameObject.Find("AllDebugText");
        ResultDebugFlgBtn = GameObject.Find("ResultDebugFlgBtn").GetComponent<Button>();
        ResultDebugDropdown = GameObject.Find("ResultDebugDropdown").GetComponent<Dropdown>();
        PostDebugFlgBtn = GameObject.Find("PostDebugBtn").GetComponent<Button>();
        PostDebugDropdown = GameObject.Find("PostDebugDropdown").GetComponent<Dropdown>();
        AllRecieptDeleteBtn = GameObject.Find("AllRecieptDeleteBtn").GetComponent<Button>();

        RecieptDebugDeleteToggle = GameObject.Find("RecieptDebugDeleteToggle").GetComponent<Toggle>();
        RecieptDebugDeleteToggle.isOn =  PaymentManager.GetReceiptDebugDelete();

        // The options must exist before UpdateText sets the dropdown value from the stored code.
        PostDebugOptions();
        UpdateText();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void DebugModeEnd()
    {
        Destroy(gameObject);
    }

    public void AllDebugBtn()
    {
        // Flips the stored flag and writes it back, then refreshes the label.
        bool flg = PaymentManager.GetDebugMode();
        if (flg)
        {
            flg = false;
        }
        else
        {
            flg = true;
        }
        PaymentManager.DebugMode(flg);
        UpdateText();
    }

    public void StartDebugBtn()
    {
        bool flg = PaymentManager.GetStartDebugMode();
        if (flg)
        {
            flg = false;
        }
        else
        {
            flg = true;
        }
        PaymentManager.SetStartDebugMode(flg);
        UpdateText();
    }

    public void StartValueChanged(int result)
    {
        // The dropdown index is zero-based while start codes begin at 1, so index 0 stores code 1
        // and UpdateText subtracts 1 again.
        PaymentManager.SetStartDebugCode(StartDebugDropdown.value + 1);
        UpdateText();
    }

    public void ResultDebugBtn()
    {
        bool flg = PaymentManager.GetResultDebugMode();
        if (flg)
        {
            flg = false;
        }
        else
        {
            flg = true;
        }
        PaymentManager.SetResultDebugMode(flg);
        UpdateText();
    }

    public void ResultValueChanged(int result)
    {
        // The same off-by-one mapping as the start dropdown: index 2 stores result code 3.
        PaymentManager.SetResultDebugCode(ResultDebugDropdown.value + 1);
        Debug.Log("result : " + ResultDebugDropdown.value);
        UpdateText();
    }

    public void PostDebugBtn()
    {
        bool flg = PaymentManager.GetPostDebugMode();
        if (flg)
        {
            flg = false;
        }
        else
        {
            flg = true;
        }
        PaymentManager.PostDebugMode(flg);
        UpdateText();
    }
    public void AllRecieptDeleteDebugBtn()
    {
        // After deleting, the button stays clickable only if unfinished transactions remain.
        PaymentManager.DeleteBackUp();
        bool flg = PaymentManager.UnfinishedTransaction();

        AllRecieptDeleteBtn.interactable = flg;
    }
    public void AllRefleshTransactionDebugBtn()
    {
        PaymentManager.DebugRefleshTransaction();
    }

    public void PostValueChanged(int result)
    {
        // E.g. index 2 selects NOT_PRODUCT_ID, which is parsed to its ErrorCode and stored as an
        // int.
        string dropText = DropText[PostDebugDropdown.value];
        PaymentInterface.ErrorCode code  = (PaymentInterface.ErrorCode)(System.Enum.Parse(typeof(PaymentInterface.ErrorCode), dropText));
        PaymentManager.SetPostDebugCode((int)code);
        UpdateText();
    }

    public void RecieptDeleteValueChanged()
    {
        PaymentManager.ReceiptDebugDelete(RecieptDebugDeleteToggle.isOn);
    }

    void UpdateText()
    {
        string[] textOn = new string[]{
            "デバッグモード OFF",
            "デバッグモード ON"
        };
        string[] startOn = new string[]{ 
            "開始前デバッグ OFF",
            "開始前デバッグ ON"
        };
        string[] resultOn = new string[]{
            "購入結果デバッグ OFF",
            "購入結果デバッグ ON"
        };
        string[] postOn = new string[]{
            "POSTデバッグ OFF",
            "POSTデバッグ ON"
        };

        // Convert.ToInt32 turns the bool into 0 or 1 to pick the OFF or ON label.
        AllDebugFlgBtn.GetComponentInChildren<Text>().text = textOn[System.Convert.ToInt32(PaymentManager.GetDebugMode())];
        StartDebugFlgBtn.GetComponentInChildren<Text>().text = startOn[System.Convert.ToInt32(PaymentManager.GetStartDebugMode())];
        ResultDebugFlgBtn.GetComponentInChildren<Text>().text = resultOn[System.Convert.ToInt32(PaymentManager.GetResultDebugMode())];
        PostDebugFlgBtn.GetComponentInChildren<Text>().text = postOn[System.Convert.ToInt32(PaymentManager.GetPostDebugMode())];
        StartDebugDropdown.value = PaymentManager.GetStartDebugCode() - 1;
        ResultDebugDropdown.value = PaymentManager.GetResultDebugCode() - 1;
        PaymentInterface.ErrorCode debugPost = (PaymentInterface.ErrorCode)PaymentManager.GetPostDebugCode();
        // The stored code is turned back into its name and looked up in DropText; an unknown name
        // falls back to index 0.
        PostDebugDropdown.value = GetPostDebugIndex(debugPost.ToString());
        // The explanatory text shows only while debug mode is off.
        AllDebugTextObj.SetActive(!PaymentManager.GetDebugMode());

        bool flg = PaymentManager.UnfinishedTransaction();
        AllRecieptDeleteBtn.interactable = flg;
    }

    int GetPostDebugIndex(string text)
    {
        // Returns the index of the first matching label, or 0 when none matches.
        int ret = 0;
        int num = 0;
        foreach (string str in DropText)
        {
            if (str == text)
            {
                ret = num;
                break;
            }
            num++;
        }
        return ret;
    }

    private void PostDebugOptions()
    {
        // The options are replaced rather than appended, so the list holds exactly the DropText
        // entries.
        PostDebugDropdown.options = new List<Dropdown.OptionData>();
        //選択肢を追加
        foreach (string str in DropText)
        {
            Dropdown.OptionData option = new Dropdown.OptionData(str);
            PostDebugDropdown.options.Add(option);
        }
    }
}
