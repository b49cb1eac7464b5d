/*
 * Inspector references for the monster list window: the title, the window and sort-panel animators
 * with their clip names, the close and sort buttons, four sort choices, and the toggle group whose
 * toggle names select base-type filters.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterListView : MonoBehaviour {
    public Text titleText;

    //アニメーター
    public Animator animator;
    public string openListName;
    public string closeListName;

    //閉じるボタン
    public Button closeBtn;
    //ボタン
    public ToggleGroup tglGroup;

    //ソートボタン
    public Button sortBtn;
    //ソートアニメーター
    public Animator sortAnimator;
    //ソートアニメーション
    public string openSortName;
    public string closeSortName;

    public Button sortLevelBtn;
    public Button sortAtkBtn;
    public Button sortRarityBtn;
    public Button sortGetIDBtn;
}
