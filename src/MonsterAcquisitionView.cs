/*
 * Holds the references MonsterAcquisitionController fills: animator and clip names, name and
 * attack texts, skill icons, thumbnail parent and description button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterAcquisitionView : MonoBehaviour
{
    // アニメーター
    public Animator animator;
    // アニメーション名
    public string openAcqAnimText;
    public string closeAcqAnimText;

    // モンスター名
    public Text monsterNameText;

    // モンスター情報
    public Text atkText;
    public MonsterSkillIconView[] skillIcon;
    public Transform thumbnailRoot;
    public Button descriptionBtn;
}
