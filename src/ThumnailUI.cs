using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// S_Thumnail.prefabの制御用クラス
/// </summary>
public class ThumnailUI : MonoBehaviour{

	public GameObject bg;
	public GameObject face;
	public GameObject frame;
	public GameObject rate;
	public GameObject type;
	public GameObject up;
	public GameObject down;
	public GameObject text00;	//テキストオブジェクト

	/// <summary>
	/// 指定ＩＤを元にデータを生成する
	/// </summary>
	public void Create( int monsterID)
	{
		MonsterData data = MonsterTbl.Instance.GetData(monsterID);

		//モンスターのサムネイルスプライトに差し替える
		face.GetComponent<Image>().sprite = MonsterThumnail.GetSprite(data.MonsterNo);

		//とりあえずレベルを1に固定する
		text00.GetComponent<Text>().text = "LV.1";
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
