/*
 * Sets up the monster description screen. Awake hides a banner view, the debug object and the main
 * camera. Start creates the description panel under CanvasRoot and initialises it for the selected
 * monster, noting whether that monster is in a slot. The panel is created only while m_Description
 * is null. The UpdateMonsterDescription overloads all forward to it, so they cannot run before
 * Start has made it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterDescriptionMain : MonoBehaviour
{
    private string m_TextAreaText = "1";

    public GameObject prefDescriptionModel;
    public GameObject prefDescription;
    public Transform CanvasRoot;

    MonsterDescriptionModelController m_DescriptionModel;
    MonsterDescriptionController m_Description;

    List<MonsterStatus.SInfo> m_List;

    void Awake()
    {
        MelletiaBannerView.SetVisible(false);

        if (GameDebug.instance != null && GameDebug.instance.enabled)
        {
            GameDebug.instance.gameObject.SetActive(false);

        }

        // Camera.main finds only active cameras, so later Camera.main lookups in this scene will
        // not return this one.
        Camera.main.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        if (m_Description == null)
        {
            m_List = MonsterStatus.GetMonsterDescription();

            // 選択中のモンスターID
            int monID = MonsterStatus.GetSelectMonsterList();

            bool isNowSlot = false;

            MonsterStatus.SInfo[] slotMonster = MonsterStatus.GetSlotMonster();

            MonsterData monsterData = MonsterTbl.Instance.GetData(monID);

            // When the selected ID has no table entry, the panel shows ID 1 with no slot check.
            if (monsterData == null)
            {
                m_Description = Util.InstantiateChild(CanvasRoot.transform, prefDescription).GetComponent<MonsterDescriptionController>();
				UpdateMonsterDescription( 1, false );
                return;
            }

            MonsterStatus.SInfo monsterInfo = MonsterStatus.GetMonsterInfo(new CryptInt(monsterData.ID));


            //===============================================
            // 画面階層
            //===============================================

            m_Description = Util.InstantiateChild(CanvasRoot.transform, prefDescription).GetComponent<MonsterDescriptionController>();

            isNowSlot = false;

            // The flag is set if any slot's MonsterID matches. The loop does not stop early, so
            // repeated entries change nothing.
            for (int i = 0; i < slotMonster.Length; i++)
            {
                if (slotMonster[i].MonsterID.val == monID)
                {
                    isNowSlot = true;
                }
            }
            UpdateMonsterDescription(monsterInfo, isNowSlot);
        }
    }

    public void UpdateMonsterDescription(int id, bool now_select)
    {
        // ID 0 is ignored and the panel stays as it was.
        if (id == 0)
        {
            return;
        }
        m_Description.Init(id, now_select);
    }

    public void UpdateMonsterDescription(MonsterStatus.SInfo monster, bool now_select)
    {
        // Info with no Data is ignored.
        if (monster.Data == null)
        {
            return;
        }
        m_Description.Init(monster, now_select);
    }

    void UpdateMonsterDescription(MonsterData monster)
    {
        m_Description.Init(monster);
    }
}
