using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspector references for the summon result window (prefGachaWindow); GachaMain fills them.
/// </summary>
public class GachaResultView : MonoBehaviour {

	// モンスター名
	public Text nameText;
	// 図鑑番号
	public Text numberText;
	// 攻撃力
	public Text atkText;
	// 種別アイコン
	public Image iconImg;
	// レア度アイコン
	public Image rarityImg;

	// 戻る・もう一回（Button を持つオブジェクト）
	public GameObject gachaBackBtn;
	public GameObject gachaRetryBtn;

	// スキルアイコン（4枠）
	public MonsterSkillIconView[] skillIcon;
}
