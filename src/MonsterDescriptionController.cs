/*
 * Shows a monster detail screen with its name, skill icons, attack, party-slot marker, thumbnail
 * and a rotatable 3D model, then closes it by unloading the "MonsterDescription" scene. Each Init
 * overload stores the monster and then calls Open. Open creates the view and the model container
 * on first use and reuses them later, but replaces the monster model every time. Update feeds
 * back-key presses to OnDecide and turns pointer drags into yaw on targetRotate, which Open points
 * at the current model. The skill button opens a help window and moves TouchManager focus to HELP.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Detail screen: builds the view and the 3D model, and rotates the model by swiping.
/// </summary>
public class MonsterDescriptionController : MonoBehaviour
{

    /// <summary>
    /// Prefabs used by Open and OnSkillHelp: the UI view, a model container that must have a "Main
    /// Camera" child, the monster model, the thumbnail and the help window.
    /// </summary>
    public GameObject prefView;
    public GameObject prefDescriptionModel;
    public GameObject prefModel;
    public GameObject prefThumbnail;
    public GameObject prefHelp;

    /// <summary>
    /// Pitch limits in degrees, using the 0–360 wrap, so the band is 310 through 20.
    /// </summary>
    public float minCameraAngleX = 310;
    public float maxCameraAngleX = 20;
    /// <summary>
    /// Degrees per pixel of drag after the 0.02 factor in Update. At 30 each pixel turns 0.6
    /// degrees, so a 100 pixel drag turns the model 60 degrees.
    /// </summary>
    public float swipeTurnSpeed = 30;
    public float pinchZoomSpeed = 100.0f;

    /// <summary>
    /// m_View and m_MonsterModel are created once and then kept, so calling Init again reuses the
    /// same view and camera.
    /// </summary>
    MonsterDescriptionView m_View;
    MonsterData m_Monster;
    MonsterMain m_MainMonster;
    MonsterDescriptionModelController m_MonsterModel;
    Transform m_CameraRoot;
    MonsterThumbnailController m_Thumbnail;
    HelpWindowController m_HelpWindow;
    public new Camera camera;
    public GameObject targetRotate;
    Vector3 m_TargetMonsterCameraPos;
    Vector3 m_BaseMousePos;
    Vector3 m_BaseCameraPos;
    bool m_IsMouseDownFlag;
    Vector3 m_InitMousePosition;
    /// <summary>
    /// Decides whether SelectNumber shows the party-slot marker. The MonsterData overload of Init
    /// does not set it, so that overload keeps the earlier value, which starts as false.
    /// </summary>
    bool m_IsSelectMonster = false;
    int m_SelectNumber = 0;
    int m_SkillIconCount = 0;
    /// <summary>
    /// Set only by the SInfo overload. Open shows an attack value only when this record's Data is
    /// non-null.
    /// </summary>
    MonsterStatus.SInfo m_StatusMonster;

    /// <summary>
    /// Does not touch m_IsSelectMonster or m_StatusMonster, so values from an earlier Init call
    /// still apply.
    /// </summary>
    public void Init(MonsterData monster)
    {
        m_Monster = monster;

        Open();
    }

    /// <summary>
    /// If the ID is not in the table, the screen is not opened.
    /// </summary>
    public void Init(int monsterID, bool now_select = false)
    {
        m_IsSelectMonster = now_select;

        MonsterData monster = MonsterTbl.Instance.GetData(monsterID);
        if (monster == null)
        {
            Debug.Log("null");
            return;
        }

        m_Monster = monster;

        Open();
    }

    /// <summary>
    /// Keeps the whole status record so Open can show its Atk value, and takes the static monster
    /// data from its Data field.
    /// </summary>
    public void Init(MonsterStatus.SInfo monster, bool now_select = false)
    {
        m_IsSelectMonster = now_select;
        m_StatusMonster = monster;
        m_Monster = monster.Data;

        Open();
    }

    public void ChangeAttackMotion()
    {

        // The int overload of Random.Range excludes the upper bound, so motion is 0, 1 or 2.
        int motion = UnityEngine.Random.Range(0, 3);
        if (m_MainMonster != null) m_MainMonster.ChangeMotion((int)AnimationType.Attack, motion);
    }

    void Open()
    {
        // ビュー
        if (m_View == null)
        {
            m_View = Instantiate(prefView).GetComponent<MonsterDescriptionView>();
            // Passing false keeps the prefab's local layout under the new parent instead of
            // keeping its world position.
            m_View.transform.SetParent(transform.parent.transform, false);
        }

        // Exact iPhone X resolutions, in pixels and points, get a 150 offset on the view's top
        // edge.
        if ( ( Screen.width == 1125 && Screen.height == 2436 )
            || ( Screen.width == 375 && Screen.height == 812 ))
        {
            // iPhone X 対応
            m_View.GetComponent<RectTransform>().offsetMax = new Vector2(0.0f, 150.0f);
        }
        

        //---------------------------------------------
        // MonsterDescription@タイトル名前
        //---------------------------------------------
        Transform transText0 = m_View.transform.Find("null/title/Text_00");
        // The view prefab must contain these child paths. Find returns null for a missing path,
        // and the next GetComponent call would then throw.
        transText0.GetComponent<Text>().text = TextManager.GetText(TextTag.MonsterDescriptionName);

        //---------------------------------------------
        // MonsterDescriptionの下部
        //---------------------------------------------
        Transform transText1 = m_View.transform.Find("null/btn_ok/Text_00");
        transText1.GetComponent<Text>().text = TextManager.GetText(TextTag.SummonWevViewClose);

        Transform transText2 = m_View.transform.Find("null/choice/Text_choice");
        transText2.GetComponent<Text>().text = TextManager.GetText(TextTag.MonsterDescriptionSelect);

        // モンスター名
        m_View.monsterNameText.text = m_Monster.Name;

        // スキル設定
        MonsterStatus.SetMonsterSkillData(m_Monster);
        // The list is read right after SetMonsterSkillData has been called with this monster. Each
        // index i is passed as the skill icon id and its value is shown as the level. For example,
        // [0,2,0,1] puts icon 1 with level 2 in slot 0 and icon 3 with level 1 in slot 1.
        List<int> skillList = MonsterStatus.GetMonsterSkillData();
        // Up to four icons are filled, taken from the entries with a non-zero level; a second Init
        // starts again from the first icon.
        m_SkillIconCount = 0;
        for (int i = 0; i < skillList.Count; i++)
        {
            int lv = skillList[i];
            if (lv != 0 && m_SkillIconCount < 4)
            {
                m_View.skillIcon[m_SkillIconCount].IconImg.sprite = UIFactory.Instance().GetMonsterSkillIcon(i);
                m_View.skillIcon[m_SkillIconCount].IconText.text = lv.ToString();
                m_SkillIconCount++;
            }
            // After index 6, unused icon slots are hidden. Lists shorter than 7 never hide them.
            if (i == 6 && m_SkillIconCount != 4)
            {
                for (int a = m_SkillIconCount; a < 4; a++)
                {
                    m_View.skillIcon[a].IconImg.gameObject.SetActive(false);
                }
            }

        }



        // Both paging buttons are hidden on every Open.
        m_View.rightBtn.gameObject.SetActive(false);
        m_View.leftBtn.gameObject.SetActive(false);

        // 戻るボタンのイベント登録
        Util.SetButtonClickListener(m_View.backBtn, OnDecide);
        // 決定ボタンのイベント登録
        Util.SetButtonClickListener(m_View.decideBtn, OnDecide);
        // スキルボタンのイベント登録
        Util.SetButtonClickListener(m_View.skillBtn, OnSkillHelp);

        // 攻撃力
        if (m_StatusMonster.Data != null)
        {
            // Atk is read through .val, so the value shown is the plain integer.
            m_View.atkText.text = m_StatusMonster.Atk.val.ToString();
        }

        //---------------------------------------------
        // Select Number設定
        //---------------------------------------------
        SelectNumber();

        // サムネイル
        m_Thumbnail = Util.InstantiateChild(m_View.thumbnailRoot, prefThumbnail).GetComponent<MonsterThumbnailController>();
        // Open runs this step every time, creating a new thumbnail under thumbnailRoot and
        // initialising it with the monster's ID.
        m_Thumbnail.Init(m_Monster.ID);

        //---------------------------------------------
        // モンスターの3Dモデル読み込み
        //---------------------------------------------
        if (m_MonsterModel == null)
        {
            m_MonsterModel = Instantiate(prefDescriptionModel).GetComponent<MonsterDescriptionModelController>();
            m_MonsterModel.transform.SetParent(transform, false);

            // The container's "Main Camera" child is both the camera root and the camera field.
            // The pose code below moves it for each BaseType.
            m_CameraRoot = m_MonsterModel.transform.Find("Main Camera");
            camera = m_CameraRoot.GetComponent<Camera>();
        }

        // Reopening replaces the previous model instead of stacking another one.
        if( m_MainMonster != null)
        {
            // Destroy takes effect at the end of the frame, so the old model stays until then
            // while the new one is already created.
            Destroy(m_MainMonster.gameObject);
        }
        m_MainMonster = Instantiate(prefModel).GetComponent<MonsterMain>();
        // Placed under the model container so the local positions set below are relative to that
        // container.
        m_MainMonster.transform.SetParent(m_MonsterModel.transform, false);

        // アニメーションするモンスター
        targetRotate = m_MainMonster.gameObject;
        // Camera and model pose per BaseType. Any other value keeps the prefab pose.
        switch (m_Monster.BaseType)
        {
            // For example, BaseType 0 puts the camera 9 units behind the model on z (-49 against
            // -40) and 1 unit above it, tilted down 8 degrees.
            case 0:
                m_CameraRoot.GetComponent<Camera>().transform.localPosition = new Vector3(1.5f, 5.0f, -49.0f);
                m_CameraRoot.GetComponent<Camera>().transform.eulerAngles = new Vector3(8.0f, 0, 0);
                m_MainMonster.transform.localPosition = new Vector3(1.5f, 4.0f, -40.0f);
                // Rotate is relative, so this adds to whatever rotation the prefab already has.
                m_MainMonster.transform.Rotate(-90.0f, 0.0f, -160.0f);
                break;
            case 1:
                m_CameraRoot.GetComponent<Camera>().transform.localPosition = new Vector3(1.4f, 1.5f, -44.64f);
                m_CameraRoot.GetComponent<Camera>().transform.eulerAngles = new Vector3(15.0f, 0, 0);
                m_MainMonster.transform.localPosition = new Vector3(1.5f, 0.0f, -40.0f);
                m_MainMonster.transform.Rotate(-90.0f, 200.0f, 0.0f);
                break;
            case 2:
                m_CameraRoot.GetComponent<Camera>().transform.localPosition = new Vector3(1.3f, 1.34f, -46.0f);
                m_CameraRoot.GetComponent<Camera>().transform.eulerAngles = new Vector3(4.5f, 0, 0);
                m_MainMonster.transform.localPosition = new Vector3(1.5f, 0.0f, -40.0f);
                m_MainMonster.transform.Rotate(-90.0f, 200.0f, 0.0f);

                break;
           
            case 3:
                m_CameraRoot.GetComponent<Camera>().transform.localPosition = new Vector3(1.4f, 3.0f, -47.3f);
                m_CameraRoot.GetComponent<Camera>().transform.eulerAngles = new Vector3(3.5f, 0, 0);
                m_MainMonster.transform.localPosition = new Vector3(1.5f, 3.4f, -39.0f);
                m_MainMonster.transform.Rotate(-100.0f, 0.0f, -160.0f);
                break;
            case 4:
                m_CameraRoot.GetComponent<Camera>().transform.localPosition = new Vector3(1.3f, 1.34f, -45.0f);
                m_CameraRoot.GetComponent<Camera>().transform.eulerAngles = new Vector3(4.5f, 0, 0);
                m_MainMonster.transform.localPosition = new Vector3(1.5f, 0.0f, -40.0f);
                m_MainMonster.transform.Rotate(-90.0f, 200.0f, 0.0f);

                break;

            case 5:
                m_CameraRoot.GetComponent<Camera>().transform.localPosition = new Vector3(1.5f, 3.1f, -49.0f);
                m_CameraRoot.GetComponent<Camera>().transform.eulerAngles = new Vector3(3.4f, 0, 0);
                m_MainMonster.transform.localPosition = new Vector3(1.5f, 0.5f, -40.0f);
                m_MainMonster.transform.Rotate(-90.0f, 200.0f, 0.0f);
                break;
            default:
                break;
        }


        // カメラの位置記憶
        m_TargetMonsterCameraPos = m_CameraRoot.GetComponent<Camera>().transform.localPosition;

        // モンスター作成
        m_MainMonster.Create(m_Monster.ID, null);

    }

    /// <summary>
    /// The back-key check comes first and returns, so the model is not rotated in the frame that
    /// closes the screen.
    /// </summary>
    void Update()
    {
        // 戻るボタン
        if (TouchManager.BackBtn(TouchManager.Focus.MONSTERSYOUSAI))
        {
            OnDecide();
            return;
        }

        // A drag starts on a new single touch or a left click. Moving stays active afterwards.
        if (Input.touchCount == 1 && m_IsMouseDownFlag == false || Input.GetMouseButtonDown(0))
        {
            m_BaseMousePos = Input.mousePosition;
            m_InitMousePosition = Input.mousePosition;
            m_IsMouseDownFlag = true;
        }

        if (m_IsMouseDownFlag)
        {
            // UI選択中は回転しない
            EventSystem es = EventSystem.current;
            // A selected UI element blocks rotation for this frame.
            if (es != null)
            {
                if (es.currentSelectedGameObject != null)
                {
                    // This return also skips updating m_BaseMousePos, so movement made while a UI
                    // element is selected is applied in one step once the selection clears.
                    return;
                }
            }

            Vector3 mousePos = Input.mousePosition;
            Vector3 displacement = mousePos - m_BaseMousePos;

            // The delta is taken against the last frame's position, so it is incremental.
            float tagR = targetRotate.transform.eulerAngles.x + displacement.y * swipeTurnSpeed * 0.02f;
            // Dragging right lowers yaw. With swipeTurnSpeed 30, 10 pixels right gives 10 * 30 *
            // 0.02 = 6 degrees less.
            float tagY = targetRotate.transform.eulerAngles.y - displacement.x * swipeTurnSpeed * 0.02f;

            // Both branches only yaw the model. Pitch is never applied.
            if ((tagR >= -10.0f && tagR <= maxCameraAngleX) || (tagR >= minCameraAngleX && tagR <= 370.0f))
            {
                targetRotate.transform.eulerAngles = new Vector3(targetRotate.transform.eulerAngles.x, tagY, 0.0f);
            }
            else
            {
                targetRotate.transform.eulerAngles = new Vector3(targetRotate.transform.eulerAngles.x, tagY, 0.0f);
            }
            m_BaseMousePos = mousePos;
        }
    }

    /// <summary>
    /// Used by the back and decide buttons and by the back key in Update. It hands focus back to
    /// the monster list and shows the game camera and debug object again.
    /// </summary>
    void OnDecide()
    {
        // Scene teardown runs only when the game camera exists. The sound plays either way.
        if (GameCamera.GetGameCamera() != null)
        {
            TouchManager.ChangeFocus(TouchManager.Focus.MONSTERLIST);

            // The unload is asynchronous, so this scene's objects remain until the operation
            // finishes.
            SceneManager.UnloadSceneAsync("MonsterDescription");
            if (GameDebug.instance != null) GameDebug.instance.gameObject.SetActive(true);
            GameCamera.GetGameCamera().gameObject.SetActive(true);
        }

        SoundManager.PlaySE("BUTTON_MAIN", false);
    }

    /// <summary>
    /// Logs and plays the button sound, and does not close the screen.
    /// </summary>
    void OnBack()
    {
        Debug.Log("on Back");

        SoundManager.PlaySE("BUTTON_MAIN", false);
    }

    void OnSkillHelp()
    {
        // Each call creates a new help window under the parent and stores only the latest one in
        // m_HelpWindow.
        m_HelpWindow = Util.InstantiateChild(transform.parent, prefHelp).GetComponent<HelpWindowController>();
        m_HelpWindow.Inits();

        // Focus moves to HELP, so the back-key check in Update, which asks for MONSTERSYOUSAI
        // focus, is handed to the help window while it is open.
        TouchManager.ChangeFocus(TouchManager.Focus.HELP);

        SoundManager.PlaySE("BUTTON_MAIN", false);
    }

    /// <summary>
    /// Colours the choice marker by party slot. For duplicates, the last matching slot wins.
    /// </summary>
    void SelectNumber()
    {
        // Open always creates the view before calling this, so the guard only applies to other
        // callers.
        if (m_View == null)
        {
            return;
        }

        //---------------------------------------------
        // モンスターSelect Image
        //---------------------------------------------
        m_SelectNumber = 0;
        if (m_IsSelectMonster == true)
        {
            //---------------------------------------------
            // 現在のSelect Number設定
            //---------------------------------------------
            MonsterStatus.SInfo[] monsters = MonsterStatus.GetSlotMonster();
            // Matching is by MonsterID.val against the table ID. If no slot matches,
            // m_SelectNumber stays 0 and the marker still shows slot 0's red.
            for (int i = 0; i < monsters.Length; i++)
            {
                if (monsters[i].MonsterID.val == m_Monster.ID)
                {
                    m_SelectNumber = i;
                }
            }

            m_View.choiceImg.gameObject.SetActive(true);
            Image selectImage = m_View.choiceImg.transform.Find("image").transform.GetComponent<Image>();
            switch (m_SelectNumber)
            {
                // Slots 0 to 3 have fixed colours. Any other index leaves the image colour
                // unchanged.
                case 0: selectImage.color = new Color32(255, 0, 0, 255); break;
                // Slot 1 is blue, slot 2 yellow and slot 3 green, all fully opaque.
                case 1: selectImage.color = new Color32(0, 153, 255, 255); break;
                case 2: selectImage.color = new Color32(255, 225, 0, 255); break;
                case 3: selectImage.color = new Color32(0, 255, 0, 255); break;
                default: /*空枠*/ break;
            }
        }
        else
        {
            // With selection off the marker is hidden, and m_SelectNumber has already been reset
            // to 0.
            m_View.choiceImg.gameObject.SetActive(false);
        }
    }

}
