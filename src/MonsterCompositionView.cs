/*
 * Holds the Inspector-set references that MonsterCompositionController fills and animates: the
 * animator it triggers, the level images it toggles, the text fields it writes and the root for
 * the thumbnail. The close animation names decide which ending plays.
 */
using UnityEngine;
using UnityEngine.UI;

//合成演出用ビュー
public class MonsterCompositionView : MonoBehaviour
{
	public Animator animator;     		//アニメーター
	public Image levelUpImage;          //レベルアップ
	public Image levelMaxImage;         //レベルMAX

	public string openMixAnimatorName;   //開始アニメーション名
	public string closeMixAnimatorName;  //終了アニメーション名
	public string openLvMaxAnimatorName;   //開始アニメーション名
	public string closeLvMaxAnimatorName;  //終了アニメーション名

	public Text monsterNameText;
	public Text beforeText;
	public Text afterText;
	public Text atkText;
	public Text atkUpText;
	public Text lvMaxText;

	public Transform		thumnailRoot;
}
