/*
 * Holds the UI references for one shop row, which ShopListPlateController fills in and wires up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopListPlateView : MonoBehaviour 
{
    public Image iconImg;
    public Text itemNameText;
    public Text goodsText;
    public Text priceText;
    public Button buyBtn;
    public Button coinBuyBtn;
    public Image coinImg;
    public Transform thumbnailRoot;
}
