/*
 * Shows a popup for one monster. Init takes either table data or an ID, saves the current touch
 * focus and switches focus to MONSTERGETBOX. Open then fills a view prefab with the name, attack,
 * up to four skill icons and a thumbnail. Update waits for a button press under that focus, sets
 * m_CloseFlag and plays the close animation. After the animation it calls the optional close
 * callback, restores the saved focus and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MonsterAcquisitionController : MonoBehaviour {
    public GameObject prefAcquisition;
    public GameObject prefThumbnail;

    // ビュー
    MonsterAcquisitionView m_View;
    // モンスターデータ
    MonsterData m_Monster;
    // サムネイル
    MonsterThumbnailController m_Thumbnail;
    // 開閉フラグ
    bool m_CloseFlag;
    // スキルアイコン
    int m_SkillIconCount;
    // システムフォーカス状態格納用
    TouchManager.Focus oldTouchFocus;
    // 終了時に呼ぶ（自分が呼ばれた場所に何かコールバックを投げたい）
    System.Action closeAction;

    /// <summary>
    /// This overload sets no close callback, so closing only restores focus and destroys the popup.
    /// </summary>
    public void Init(MonsterData monster)
    {
        m_Monster = monster;
        // The previous focus is saved before switching, because Update restores it when the popup
        // closes.
        oldTouchFocus = TouchManager.GetFocus();
        TouchManager.ChangeFocus(TouchManager.Focus.MONSTERGETBOX);

        Open();
    }

    public void Init(int monsterID, System.Action close = null)
    {
        m_Monster = MonsterTbl.Instance.GetData(monsterID);
        closeAction = close;
        oldTouchFocus = TouchManager.GetFocus();
        TouchManager.ChangeFocus(TouchManager.Focus.MONSTERGETBOX);

        Open();
    }

    private void Open()
    {
        // An unknown monster builds no view; the focus stays switched until a tap closes the popup
        // without its animation.
        if(m_Monster == null){
            return;
        }

        // 怪物の名前
        m_View = Util.InstantiateChild(this.transform, prefAcquisition).GetComponent<MonsterAcquisitionView>();
        m_View.monsterNameText.text = m_Monster.Name;

        // 怪物の情報
        m_View.atkText.text = m_Monster.AtkBase.ToString();
        m_View.descriptionBtn.gameObject.SetActive(false);

        // スキル設定
        MonsterStatus.SetMonsterSkillData(m_Monster);
        // The skill list is read back from shared MonsterStatus state, so SetMonsterSkillData must
        // run first.
        List<int> skillList = MonsterStatus.GetMonsterSkillData();
        // Skill slots with value 0 are skipped; filled slots are packed into the first icons in
        // order, four at most.
        for(int i = 0; i < skillList.Count; i++){
            int lv = skillList[i];
            if(lv != 0 && m_SkillIconCount < 4){
                // The sprite is chosen by skill slot index i, not by the icon's position. For
                // example, a filled slot 5 can appear in icon 0.
                m_View.skillIcon[m_SkillIconCount].IconImg.sprite = UIFactory.Instance().GetMonsterSkillIcon(i);
                m_View.skillIcon[m_SkillIconCount].IconText.text = lv.ToString();
                m_SkillIconCount++;
            }
            // At slot index 6, icons from m_SkillIconCount up to 3 are hidden; with two filled
            // slots, icons 2 and 3 are hidden. A list with fewer than seven entries never reaches
            // this step.
            if(i == 6 && m_SkillIconCount != 4){
                for(int j = m_SkillIconCount; j < 4; j++){
                    m_View.skillIcon[j].IconImg.gameObject.SetActive(false);
                }
            }
        }

        // サムネイル
        m_Thumbnail = Util.InstantiateChild(m_View.thumbnailRoot.transform, prefThumbnail).GetComponent<MonsterThumbnailController>();
        m_Thumbnail.Init(m_Monster);

        m_CloseFlag = false;
    }

    public void Close(System.Action onAnimation = null)
    {
        // With no view there is nothing to animate, so the callback runs at once.
        if(m_View == null){
            if(onAnimation != null){
                onAnimation.Invoke();
            }
            return;
        }
        StartCoroutine(Util.PlayAnimationAndWaitEnd(m_View.animator, m_View.closeAcqAnimText, () => {
            if(onAnimation != null){
                onAnimation.Invoke();
            }
        }));
    }

    private void Update()
    {
        // m_CloseFlag makes the close run only once, even if further presses arrive during the
        // animation.
        if(TouchManager.ButtonDown(TouchManager.Focus.MONSTERGETBOX) && !m_CloseFlag){
            m_CloseFlag = true;

            Close( () => {
                if(closeAction != null){
                    closeAction.Invoke();
                }
                // Focus is restored after the caller's callback and just before the popup is
                // destroyed.
                TouchManager.ChangeFocus(oldTouchFocus);
                Destroy(gameObject);
            });
        }
    }
}
