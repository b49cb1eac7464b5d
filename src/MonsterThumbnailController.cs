/*
 * Drives one monster thumbnail. Awake instantiates the view and hooks up its button, so the view
 * exists before Init. Init fills in the image, rarity, background and type from a MonsterData and
 * hides the level and attack info; the setters then change single parts. A press calls
 * selectDelegate with the index given to SetSelectDelegate, and does nothing when none is set.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class MonsterThumbnailController : MonoBehaviour
{
	public GameObject prefThumbnail;
	MonsterThumbnailView m_View;
	public Action<int> selectDelegate;

	#region private

	int id;

	int selectindex;

	/// <summary>
	/// SetFrameColor indexes this array, so its index must be 0 to 3.
	/// </summary>
	Color[] frameCol = new Color[]{
		new Color(200f/255f,60f/255f,60f/255f),
		new Color(40f/255f,150f/255f,230f/255f),
		new Color(230f/255f,190f/255f,30f/255f),
		new Color(80f/255f,190f/255f,50f/255f),
	};
	#endregion

	void Awake()
	{
		InitView();	
	}

	void InitView()
	{
		m_View = Util.InstantiateChild(transform,prefThumbnail).GetComponent<MonsterThumbnailView>();
		Util.SetButtonClickListener(m_View.selectButton ,OnSelectButton);
	}

	public void Init(MonsterData monster){
		if( monster != null ){
			SetMonsterInfo(monster);	}
	}
	public void Init(int monsterID){
		// An ID missing from MonsterTbl leaves the thumbnail unchanged.
		MonsterData data = MonsterTbl.Instance.GetData(monsterID);
		if( data != null ){
			SetMonsterInfo(data);	}
	}

	public void SetSelectDelegate(Action<int> action , int index)
	{
		selectDelegate = action;
		selectindex = index;
	}

	public void SetLevel(int level) {
		if ( m_View != null )
		{	
			
			// Level 12 shows as Lv.12.
			m_View.levelText.text = "Lv." + level.ToString();
		}
	}
	
	public void SetLevelVisible(bool visible) {
		if ( m_View != null )
		{	m_View.levelText.gameObject.SetActive(visible);		}
	}

	public void SetRare(int rarity)
	{
		if ( m_View != null )
		{	
			m_View.rareImage.sprite = UIFactory.Instance().GetMonsterRarityIcon(rarity);
			m_View.bgImage.sprite = UIFactory.Instance().GetMonsterBGIcon(rarity);
		}
	}

	public void SetMonsterType(int type)
	{
		if( m_View != null)
		{
			m_View.monsterTypeImage.sprite = UIFactory.Instance().GetMonsterTypeIcon(type);
		}
	}

	public void SetFrameColor(int index)
	{
		if( m_View != null)
		{
			Image image = m_View.selectButton.gameObject.GetComponent<Image>();
			image.color = frameCol [index];
        }
	}

	public void OnSelectButton()
	{
		if(selectDelegate != null) {
			selectDelegate(selectindex);
		}
	}


	public void SetAtkText(string text) {
		m_View.atkText.text = text;
	}
	public void SetAtkInfoVisible(bool visible) {
		m_View.atkInfoRoot.gameObject.SetActive(visible);
	}

	void SetMonsterInfo(MonsterData monster)
	{
		Sprite sprite = MonsterThumnail.GetSprite(monster.MonsterNo);
		// If no thumbnail is found, the prefab's own image is kept.
		if ( sprite != null )
		{	
			m_View.monsterImage.sprite = sprite;
		}

		id = monster.ID;
		
		// Level and attack info start hidden; callers show them afterwards with SetLevelVisible
		// and SetAtkInfoVisible.
		SetLevelVisible (false);
		SetRare(monster.Rarity);
		SetAtkInfoVisible(false);
		SetMonsterType (monster.BaseType);
	}
}
