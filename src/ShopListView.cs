/*
 * Groups the shop screen's buttons, toggle group, images and text fields so other code reaches
 * them through one component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopListView : MonoBehaviour 
{
    public Button coinPlusBtn;
    public Button backBtn;
    public ToggleGroup tglGroup;
    public Image coinExclImg;
    public Image specialExclImg;
    public Button infoBtn;
    public Image infoExclImg;
    public Text coinNumText;
    public Text lestTimeText;
    public Transform plateRoot;
}
