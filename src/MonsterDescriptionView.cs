/*
 * Holds inspector references to the description screen's UI: name and attack texts, navigation,
 * skill and decide buttons, skill icons, thumbnail root and selection image.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterDescriptionView : MonoBehaviour
{
    // モンスター名前
    public Text monsterNameText;

    // 戻るボタン
    public Button backBtn;

    // 左右ボタン
    public Button rightBtn;
    public Button leftBtn;

    // 攻撃力
    public Text atkText;

    // スキル
    public MonsterSkillIconView[] skillIcon;

    // ボタン
    public Button skillBtn;

    // 決定ボタン
    public Button decideBtn;

    // サムネイル
    public Transform thumbnailRoot;

    // 選択イメージ
    public GameObject choiceImg;
}
