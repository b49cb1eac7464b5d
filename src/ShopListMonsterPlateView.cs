/*
 * UI references that a monster plate fills in: name, attack, price, thumbnail parent, skill icons,
 * coin mark and buy button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopListMonsterPlateView : MonoBehaviour
{
    public Text nameText;                   // モンスター名
    public Text atkText;                    // モンスター攻撃力
    public Text coinText;                   // モンスター値段
    public Transform thumbnailRoot;         // モンスター絵柄の親
    public MonsterSkillIconView[] skillIcon; // モンスタースキルアイコン
    public Image coinImg;                   // お金マーク
    public Button buyBtn;                   // 購入ボタン
}
