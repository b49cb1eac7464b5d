/*
 * Spawns one monster model under this object and then passes calls through to it. Create picks an
 * animation name list from the monster's base type in MonsterTbl and starts the CreateMain
 * coroutine. CreateMain instantiates the prefab for that base type, hands the ID, prefab and list
 * to its Monster component, and waits until that component reports it is built before it sets
 * isCreate. The motion, animator and timer methods all forward to that Monster, so Create must run
 * first. viewer_mode must be set before Create, because CreateMain reads it once to choose between
 * the normal build and the viewer build.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterMain : MonoBehaviour
{
//各monsterのPrefab
	public GameObject[] MonsterPrefab ;

//monsterを動かすgameobject
	private GameObject monsterObj;
	private float[] MonsterScale;

//monsterのクラス
	private Monster monster;
//モンスターの種族
	private int monsterType;

//生成フラグ
	private bool createFlg;

///Amimationの番号
	private int	anim;


///画像ビューワのモード
	private bool  viewMode; 

	/////////////////////////////////
	////プロパティ
	/////////////////////////////////
	public bool isCreate {
		//生成に成功したらtrueをかえす
		get { return createFlg;} }
	public bool viewer_mode{
		get {return viewMode;} 
		set {viewMode = value;}
	}

	//モンスターのアニメ番号を返す
	public int Anim {
		get { return anim;} }

	public int GetMonsterID(){
		return monsterType;
	}

	///////////////////////////
	//モンスター生成関数
	///////////////////////////
	public void Create(int MonsterID ,GameObject prefab)
	{
		//とりあえず羽なしでのアニメリストを渡しとく↓
		switch(MonsterTbl.Instance.GetData(MonsterID).BaseType)
		{
		// Base types 0, 3, 6 and 9 get the longer list; every other type gets the Gnd list.
		case 0:case 3:case 6:case 9:
			StartCoroutine(CreateMain(MonsterID ,prefab ,BuddyCharaBaseAnimList));
			break;

		default:
			StartCoroutine(CreateMain(MonsterID ,prefab ,BuddyCharaBaseAnimListGnd));
			break;
		}

	}
	public void Create(int MonsterID, GameObject prefab,int[] UseAnimList)
	{
		//こちらは、AnimListにあるスプライトを摘出する//
		string[] UseAnimName= new string[UseAnimList.Length];
		for (int i=0 ;i<UseAnimList.Length ;i++){
			UseAnimName[i] = BuddyCharaBaseAnimList[UseAnimList[i]];
		}
	}
	private	IEnumerator CreateMain(int MonsterID ,GameObject prefab, string[] UseAnimList)
	{
		// createFlg is set only after the wait below, so a model already being built (monsterObj)
		// also stops a second Create; monsterType keeps the ID of the model built.
		if (createFlg == true || monsterObj != null){ yield break; }		//２度以上生成してたら戻り；
		monsterType = MonsterID;

		int BaseType = MonsterTbl.Instance.GetData(monsterType).BaseType;
		monsterObj = Instantiate(MonsterPrefab[BaseType],
		                         transform.position,transform.rotation)as GameObject;
		// Setting the parent keeps the world scale, so the local scale is reset to 1 afterwards;
		// the model then takes on this object's scale.
		monsterObj.transform.parent = transform;
		monsterObj.transform.localScale = new Vector3(1f ,1f ,1f);

		//父情報に設定
		monster = monsterObj.GetComponent<Monster>();
		if( viewer_mode == true )
		{
			//図鑑モード
			monster.CreateForViewer(monsterType ,prefab, UseAnimList);
		}
		else
		{
			monster.Create(monsterType ,prefab ,UseAnimList);
		}

		// Polls once per frame; createFlg, and so isCreate, stays false until the Monster reports
		// it is built.
		while (!monster.isCreate){
			yield return 0;
		}

		createFlg = true;			// 生成完了フラグを立てておく


	}

	///////////////////////////////////////////////////
	///非同期生成の時にメインエリアのアニメを止めておく
	//	timetype 0を入れておく
	//  animationの停止ならば 3  
	///////////////////////////////////////////////////
	public void SetAnimetorTimer(int timetype)
	{
		monster.UpdateTime = timetype;
	}
	
	//アニメーターの取得
	public Animator GetAnimator()
	{
		return monster.GetAnimator();
	}

	////Attackのアニメーションを切り替える、こっちの方が使い勝手良いだろ
	public void ChangeMotion(int state , int sub_state = 0)
	{
		// sub_state defaults to 0, so callers can pass the state alone.
		monster.ChangeMotion(state ,sub_state);
	}
	public void ForceChangeMotion(int state , int sub_state)
	{
		monster.ForceChangeMotion(state ,sub_state);
	}
	
	
	//Trigger型のアニメーションを切り替える、こっちの方が使い勝手良いだろ
	public void SetMotionTrigger(int state , int sub_state)
	{
		monster.SetTrigger(state ,sub_state);
	}

	public bool IsMotionEnd()
	{
		return monster.IsMotionEnd();
	}
	public bool IsMotionChanged()
	{
		return monster.IsMotionChanged();
	}

	public void MotionStop()
	{
		monster.MotionStop();
	}
	public void MotionFix(string name ,float normalizetime){
		monster.MotionFix(name,normalizetime);
	}
	public float GetMotionNormalizedTime()
	{
		return monster.GetMotionNormalizedTime();
	}

	public Monster GetMonster()
	{
		return monster;
	}



	//////////////////////////////////////////
	///
	/// BuddychaunitBaseから移植（きっと要らないやつもあるー）
	//////////////////////////////////////////

	//マスターでのatlasの順序

	private string[] BuddyCharaBaseAnimList = new string[]{
		"an0000_xx_idle",
		"an0001_xx_idle",
		"an0002_xx_buddy",
		"an0003_xx_buddy",
		"an0004_xx_idleBAD",
		"an0100_xx_move",
		"an0110_xx_turnL",
		"an0110_xx_turnR",
		"an0120_xx_walk",





		"an0200_xx_attack",
		"an0201_xx_attack",
		"an0202_xx_attack",
		"an0300_xx_damage",
		"an0301_xx_dead",
		"an0101_xx_stop",
		"an0400_xx_appear",
		"an0302_xx_avoid",
		"an0301_1x_dead",
		"an0401_xx_dig",
	};

	/// <summary>
	/// Same order as BuddyCharaBaseAnimList but without an0301_1x_dead, so an0401_xx_dig sits at
	/// index 17 here and at index 18 there.
	/// </summary>
	private string[] BuddyCharaBaseAnimListGnd = new string[]{
		"an0000_xx_idle",
		"an0001_xx_idle",
		"an0002_xx_buddy",
		"an0003_xx_buddy",
		"an0004_xx_idleBAD",
		"an0100_xx_move",
		"an0110_xx_turnL",
		"an0110_xx_turnR",
		"an0120_xx_walk",


		"an0200_xx_attack",
		"an0201_xx_attack",
		"an0202_xx_attack",
		"an0300_xx_damage",
		"an0301_xx_dead",
		"an0101_xx_stop",
		"an0400_xx_appear",
		"an0302_xx_avoid",
		"an0401_xx_dig",
	};

	/// <summary>
	/// Clears the build flag before any Create can run.
	/// </summary>
	void Awake () {
		createFlg = false;
	}

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
