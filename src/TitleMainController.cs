/*
 * Builds the title screen from a prefab under this object, wires its start and help buttons, and
 * exposes an isStart flag that the title sequence polls and resets. Help shows a message window
 * with account, device and version details, though its button is hidden at startup.
 */
using UnityEngine;
using UnityEngine.UI;


public class TitleMainController : MonoBehaviour
{
    private bool isStart;
    public GameObject prefTitle;
    private UICommonMessageWindow m_MsgWindow;

    public bool IsStart()
    {
        return isStart;
    }
    /// <summary>
    /// Lets the title sequence clear the flag so a later Start press is detected again; always
    /// returns false.
    /// </summary>
    public bool IsStartfalse()
    {
        isStart = false;
        return isStart;
    }


    private string m_VersionText = null;
    private string m_ScriptingDefineSymbolText = null;

    void Start()
    {
        m_VersionText = Application.version;
        isStart = false;
        GameObject obj = Util.InstantiateChild(this.transform, prefTitle);
        Transform Btnstart = obj.transform.Find("null/btn_start");
        Transform Btnhelp = obj.transform.Find("null/btn_help");

        Util.SetButtonClickListener(Btnstart.GetComponent<Button>(), OnStart);
        Util.SetButtonClickListener(Btnhelp.GetComponent<Button>(), OnHelp);
        Btnhelp.gameObject.SetActive(false);

        // && binds before ||, so only the exact sizes 1125x2436 or 375x812 get the shifted,
        // enlarged background.
        if (Screen.width == 1125 && Screen.height == 2436 || Screen.width == 375 && Screen.height == 812)
        {
            Transform bg = obj.transform.Find("bg");
            bg.transform.localPosition = new Vector3(20f, 0f, 0f);
            bg.transform.localScale = new Vector3(1.22f, 1.22f, 1.22f);
        }

        
    }

    private Vector3 bgmdl;
   

    private void OnStart()
    {
        // Runs on every press, while isStart only changes from false to true here.
        ProjectMng.DebugModeIn("MainGame");
        if (!isStart)
        {
            isStart = true;
           
        }
    }


    private void OnHelp()
    {
        m_MsgWindow = UIFactory.Instance().MakeCommonMessageWindow();
        m_MsgWindow.transform.SetParent(this.transform, false);
        m_MsgWindow.Open_BigOK("userID " + ServiceMng.UserID(), ("FirebaseID " + ServiceMng.FirebaseID() + "     \nSystemInfo.deviceUniqueIdentifier     " + SystemInfo.deviceUniqueIdentifier + "\n" + "Screen " + Screen.width + "x" + Screen.height + "\nVer " + Application.version), "Close", () => m_MsgWindow.Close());
    }
}
