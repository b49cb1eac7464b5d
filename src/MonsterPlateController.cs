/*
 * Fills one monster plate in a list and handles its two buttons. Init builds the plate view,
 * writes the texts, shows each skill with a non-zero level as an icon and adds a thumbnail with
 * the monster's level. Description opens the MonsterDescription scene additively. Decide puts this
 * monster into the slot given to Init and closes the list. Both buttons do nothing while that
 * scene is loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MonsterPlateController : MonoBehaviour
{
	public GameObject prefMonsterPlate;	
	public GameObject prefThumbnail;	
	MonsterPlateView m_View;
	MonsterStatus.SInfo status;
	int slotindex;
	Transform root;

	int m_SkillIconCount = 0;

	public void Init(MonsterStatus.SInfo status ,int slot,Transform trans)
	{
		this.status = status;
		slotindex = slot;
		root = trans;
		
		m_View = Util.InstantiateChild(transform,prefMonsterPlate).GetComponent<MonsterPlateView>();
		
		m_View.nameText.text = status.Data.Name;

		m_View.atkText.text = status.Atk.val.ToString();

		m_View.descriptionText.text = TextManager.GetText(TextTag.MonsterListDesctionBtn);
		m_View.decideText.text = TextManager.GetText(TextTag.MonsterListDecideBtn);

		MonsterStatus.SetMonsterSkillData(status);
		List<int> SkillData = MonsterStatus.GetMonsterSkillData();

		// Icons are filled in order and zero levels are skipped: with levels 0,2,0,0,5,0,0, icons
		// 0 and 1 show skills 1 and 4, and at index 6 icons 2 and 3 are hidden.
		for (int i = 0; i < SkillData.Count ;i++) {		
			int lv = SkillData[i];
			if (lv != 0) {
				m_View.skillIcon[m_SkillIconCount].IconImg.sprite = UIFactory.Instance().GetMonsterSkillIcon(i);
				m_View.skillIcon[m_SkillIconCount].IconText.text = lv.ToString();
				m_SkillIconCount++;
			}
			if (i==6 && m_SkillIconCount != 4) {
				for (int j = m_SkillIconCount; j < 4; j++) {
					m_View.skillIcon[j].IconImg.gameObject.SetActive(false);
				}
			}
		}
		
		MonsterThumbnailController thumb = Util.InstantiateChild(m_View.thumbnailRoot ,prefThumbnail).GetComponent<MonsterThumbnailController>();
		thumb.Init(status.Data.ID);
		// These calls come after Init because Init hides the level label.
		thumb.SetLevel(status.Level.val);
		thumb.SetLevelVisible(true);
		
		Util.SetButtonClickListener(m_View.descriptionBtn, OnDescription);
		Util.SetButtonClickListener(m_View.decideBtn, OnDecide);
	}
	
	void OnDescription()
	{
		if( SceneManager.GetSceneByName("MonsterDescription").isLoaded )
		{
			return;
		}
		
		SceneManager.LoadScene("MonsterDescription", LoadSceneMode.Additive );
		MonsterStatus.SetSlotID(slotindex);
		MonsterStatus.SetSelectMonsterList(status.MonsterID.val);
		TouchManager.ChangeFocus (TouchManager.Focus.MONSTERSYOUSAI);
		SoundManager.PlaySE("BUTTON_MAIN");
	}
	
	void OnDecide()
	{
		if( SceneManager.GetSceneByName("MonsterDescription").isLoaded )
		{
			return;
		}
		
		MonsterStatus.SInfo[] slot = MonsterStatus.GetSlotMonster();
		// 選択中のインデックスを取得しswapする
		for (int i = 0; i < slot.Length; i++) {
			// If the chosen monster already sits in slot i, it trades places with the target slot:
			// with slots A,B,C, slotindex 0 and C chosen, slot 2 gets A and slot 0 gets C.
			if(slot[i].MonsterID.val == status.MonsterID.val) {
				Util.Swap(ref slot[i],ref slot[slotindex]);
				MonsterStatus.SetSlotMonster(i,slot[i]);
			}
		}
		MonsterStatus.SetSlotMonster(slotindex, status);

		root.GetComponent<MonsterListController>().OnClose();

		SoundManager.PlaySE("MONSTER_SELECT");
	}
}
