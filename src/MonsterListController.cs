/*
 * Runs the player's monster list window. Init builds the view, wires the close and sort buttons,
 * sorts the player's list by rarity and fills it for the toggle that is on. Update handles the
 * back button, pauses while the MonsterDescription scene is loaded, and rebuilds the list when
 * another toggle turns on. Each toggle stands for one base type, or for all types in the case of
 * toggle 0. UpdateButton makes one plate per matching monster and hands the same filtered list to
 * MonsterStatus. The sort choices act only while the sort panel is open; they re-sort
 * m_MonsterList in place and close the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

public class MonsterListController : MonoBehaviour
{
    public GameObject prefWindow;
    public GameObject preflist;

    // ビュー
    MonsterListView m_View;
    //モンスターリスト
    List<MonsterStatus.SInfo> m_MonsterList;
    MonsterStatus.SInfo m_Monster;
    Transform m_ListRoot;
    //トグル
    Toggle m_Toggle;
    Toggle m_BeforeToggle;
    ToggleGroup m_TglGroup;
    // ボタンによって分けた怪物リスト
    List<MonsterStatus.SInfo> m_SortMonsterList;
    // どこから来たか
    int m_Selectindex;
    // ソートを開くか否か
    bool m_IsSort;

    public void Init(int select)
    {
        // OnClose later switches focus to GAME, not back to any saved value.
        TouchManager.ChangeFocus(TouchManager.Focus.MONSTERLIST);

        m_View = Util.InstantiateChild(this.transform, prefWindow).GetComponent<MonsterListView>();

        m_View.titleText.text = TextManager.GetText(TextTag.MonsterListName);

        Util.SetButtonClickListener(m_View.closeBtn, OnClose);
        Util.SetButtonClickListener(m_View.sortBtn, OnSortButton);
        Util.SetButtonClickListener(m_View.sortLevelBtn, OnSortLevel);
        Util.SetButtonClickListener(m_View.sortAtkBtn, OnSortAtk);
        Util.SetButtonClickListener(m_View.sortRarityBtn, OnSortRarity);
        Util.SetButtonClickListener(m_View.sortGetIDBtn, OnSortGetID);
        m_IsSort = false;

        // The list root is found by this fixed path inside the window prefab.
        m_ListRoot = m_View.transform.Find("null/mask/list");

        // m_MonsterList is the player's own list, sorted in place. The description list is a list
        // of its own, refilled by UpdateButton with the monsters the filter shows.
        m_MonsterList = MonsterStatus.GetMonsterList();
        m_MonsterList.Sort(RaritySort);
        m_SortMonsterList = new List<MonsterStatus.SInfo>();

        m_TglGroup = m_View.tglGroup.GetComponent<ToggleGroup>();
        // A toggle must already be on, because the first active toggle becomes m_Toggle and its
        // name drives UpdateButton.
        m_Toggle = m_TglGroup.ActiveToggles().FirstOrDefault();
        // The listener is attached to the starting toggle only. Later toggle changes are picked up
        // by polling in Update.
        m_Toggle.onValueChanged.AddListener(OnToggle);

        // Passed on to every plate created by UpdateButton.
        m_Selectindex = select;

        UpdateButton();
    }

    public void OnClose()
    {
        // Focus is switched before the close animation, so list input stops at once.
        TouchManager.ChangeFocus(TouchManager.Focus.GAME);

        SoundManager.PlaySE("BUTTON_MAIN");

        Close(()=>{
            Destroy(gameObject);
        });
    }

    void Update()
    {
        if(TouchManager.BackBtn(TouchManager.Focus.MONSTERLIST)){
            OnClose();
            return;
        }

        // While the description scene is loaded, toggle changes are not checked.
        if(SceneManager.GetSceneByName("MonsterDescription").isLoaded){
            return;
        }

        // When the stored toggle is off and another is on, the first active toggle becomes current
        // and the list is rebuilt. For example, moving to toggle 3 shows only BaseType 3.
        if(m_Toggle != null && m_Toggle.isOn == false && m_TglGroup.AnyTogglesOn()){
            m_Toggle = m_TglGroup.ActiveToggles().FirstOrDefault();
            UpdateButton();

            SoundManager.PlaySE("BUTTON_MAIN");
        }
    }

    public void Close(System.Action onAnimationEnd = null)
    {
        StartCoroutine(Util.PlayAnimationAndWaitEnd(m_View.animator, m_View.closeListName, ()=>{
            if(onAnimationEnd != null){
                onAnimationEnd.Invoke();
            }
        }));
    }

    void OnToggle(bool value)
    {
        if(value == true){
            m_Toggle.Select();
        }
    }

    // レアリティボタン
    void UpdateButton()
    {
        // ○○_1だと一種類目の怪物になってしまうので_を消す
        Regex reg = new Regex("[^0-9]");
        // Every non-digit is stripped from the toggle's name before parsing, so "Toggle_3" yields
        // 3. A name with no digits leaves an empty string, which int.Parse rejects.
        string s = reg.Replace(m_Toggle.name, string.Empty);
        int toggleNo = int.Parse(s);

        // モンスターリストの中のタイプに該当する整数を設定
        int baseType = 0;
        // Toggle numbers map to base types as 1→5, 2→0, 3→3, 4→4, 5→2 and 6→1. Toggle 0 shows all
        // monsters, so its baseType is never compared. Numbers above 6 keep baseType 0.
        switch(toggleNo){
            case 0:
                baseType = 6;
                break;
            case 1:
                baseType = 5;
                break;
            case 2:
                baseType = 0;
                break;
            case 3:
                baseType = 3;
                break;
            case 4:
                baseType = 4;
                break;
            case 5:
                baseType = 2;
                break;
            case 6:
                baseType = 1;
                break;
        }

        // Old plates are removed before the new set is built.
        if(m_ListRoot.childCount != 0){
            Util.RemoveAllChildren(m_ListRoot);
        }

        // Only filtered-in entries go into m_SortMonsterList, in the list's order.
        m_SortMonsterList.Clear();
        for(int i = 0; i < m_MonsterList.Count; i++){
            MonsterStatus.SInfo status = m_MonsterList[i];

            if(toggleNo == 0){
                MonsterPlateController mp = Util.InstantiateChild(m_ListRoot, preflist).GetComponent<MonsterPlateController>();
                mp.Init(status, m_Selectindex, gameObject.transform);
                m_SortMonsterList.Add(m_MonsterList[i]);
            }else if(status.Data.BaseType == baseType){
                MonsterPlateController mp = Util.InstantiateChild(m_ListRoot, preflist).GetComponent<MonsterPlateController>();
                mp.Init(status, m_Selectindex, gameObject.transform);
                m_SortMonsterList.Add(m_MonsterList[i]);
            }
        }

        // The description data receives the filtered monsters in the same order as the plates.
        MonsterStatus.SetMonsterDescription(m_SortMonsterList);
    }

    // ソートボタン
    void OnSortButton()
    {
        // The same button opens and closes the sort panel; m_IsSort records which clip to play
        // next.
        if(m_IsSort == false){
            m_IsSort = true;
            SoundManager.PlaySE("SYSTEM_SORT");
            OpenSort( ()=>{} );
        }else{
            m_IsSort = false;
            SoundManager.PlaySE("SYSTEM_SORT");
            CloseSort( ()=>{} );
        }
    }

    // ソートを開ける
    void OpenSort(System.Action onAnimation = null)
    {
        StartCoroutine(Util.PlayAnimationAndWaitEnd(m_View.sortAnimator, m_View.openSortName, ()=>{
            if(onAnimation != null){
                onAnimation.Invoke();
            }
        }));
    }

    // ソートを閉じる
    void CloseSort(System.Action onAnimation = null)
    {
        StartCoroutine(Util.PlayAnimationAndWaitEnd(m_View.sortAnimator, m_View.closeSortName, ()=>{
            if(onAnimation != null){
                onAnimation.Invoke();
            }
        }));
    }

    void OnSortLevel()
    {
        // Ignored unless the sort panel is open.
        if(m_IsSort == true){
            SoundManager.PlaySE("BUTTON_MAIN");
            // List.Sort is not stable, so LevelSort itself orders equal levels by rarity.
            m_MonsterList.Sort(RaritySort);
            m_MonsterList.Sort(LevelSort);
            UpdateButton();
            m_IsSort = false;
            CloseSort( ()=>{} );
        }
    }

    void OnSortAtk()
    {
        if(m_IsSort == true){
            SoundManager.PlaySE("BUTTON_MAIN");
            // Sorts by attack, highest first. The sort changes m_MonsterList itself, and
            // UpdateButton then reapplies the current toggle filter.
            m_MonsterList.Sort(AtkSort);
            UpdateButton();
            m_IsSort = false;
            CloseSort( ()=>{} );
        }
    }

    void OnSortRarity()
    {
        if(m_IsSort == true){
            SoundManager.PlaySE("BUTTON_MAIN");
            m_MonsterList.Sort(RaritySort);
            UpdateButton();
            m_IsSort = false;
            CloseSort( ()=>{} );
        }
    }

    void OnSortGetID()
    {
        if(m_IsSort == true){
            SoundManager.PlaySE("BUTTON_MAIN");
            // Sorts by MonsterNo, highest first.
            m_MonsterList.Sort(IDSort);
            UpdateButton();
            m_IsSort = false;
            CloseSort( ()=>{} );
        }
    }

    // ここから怪物リストのソート
    int RaritySort(MonsterStatus.SInfo a, MonsterStatus.SInfo b)
    {
        // Sorts by rarity, highest first: a higher a.Data.Rarity returns -1, equal returns 0 and
        // lower returns 1. For example, rarities 3 and 1 give -1, which places a first.
        int result = a.Data.Rarity == b.Data.Rarity ? 0 : 1;

        if(a.Data.Rarity > b.Data.Rarity)
            return -1;
        return result;
    }
    /// <summary>
    /// Descending by level, then by rarity.
    /// </summary>
    int LevelSort(MonsterStatus.SInfo a, MonsterStatus.SInfo b)
    {
        int result = 1;

        // Equal levels defer to RaritySort. For example, two level 10 monsters with rarities 2 and
        // 4 put the rarity 4 one first.
        if(a.Level.val == b.Level.val)
            return RaritySort(a, b);
        if(a.Level.val > b.Level.val)
            return -1;
        return result;
    }
    int AtkSort(MonsterStatus.SInfo a, MonsterStatus.SInfo b)
    {
        // Same highest-first pattern as RaritySort, applied to Atk.val.
        int result = a.Atk.val == b.Atk.val ? 0 : 1;

        if(a.Atk.val > b.Atk.val)
            return -1;
        return result;
    }
    int IDSort(MonsterStatus.SInfo a, MonsterStatus.SInfo b)
    {
        int result = a.Data.MonsterNo == b.Data.MonsterNo ? 0 : 1;

        if(a.Data.MonsterNo > b.Data.MonsterNo)
            return -1;
        return result;
    }
}
