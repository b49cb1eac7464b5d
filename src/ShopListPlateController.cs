/*
 * Drives one row of the shop list. Open instantiates the row view under this transform, fills its
 * texts, price and icon, and binds the buy button to a handler chosen by item type. Coin items
 * only raise pushBtn for outside code to read through PushBtn. Twice and Maelstrom items are paid
 * with coins and stamp a purchase time into a ShopManager item slot (m_Index). Each frame, Update
 * enables the button by coin count and shows either the price or a countdown to four hours after
 * that stamp. Update does nothing until Open has run, and rows opened with coin_tab skip it
 * entirely.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DigitalRuby.SoundManagerNamespace;

public class ShopListPlateController : MonoBehaviour 
{
    public GameObject prefShopList;

    private ShopManager.Shop m_ShopItem;

    private ShopListPlateView m_View;

    private int    m_Price;
    private string m_Name;
    /// <summary>
    /// ShopManager item slot: 1 for shopID 2, 2 for shopID 3, 3 for Maelstrom. It stays 0 for Coin
    /// items and for Twice items with any other shopID.
    /// </summary>
    private int    m_Index;
    private bool m_OpenFlag;
    private bool m_CoinTabFlag;
    /// <summary>
    /// Set true only by OnBuy and reset by Open; nothing in this class clears it after a press.
    /// </summary>
    private bool pushBtn;
    public bool PushBtn
    {
        get { return pushBtn; }
        set { pushBtn = value; }
    }

    public ShopManager.Shop  GetItem
    {
        get
        {
            return m_ShopItem;
        }
    }

    public void Open( int count , ShopManager.Shop item, bool coin_tab )
    {
        m_ShopItem = item;

        pushBtn = false;

        m_View = Util.InstantiateChild(transform, prefShopList).GetComponent<ShopListPlateView>();
        m_View.goodsText.text = item.text;
        m_Price = item.price;
        m_Name = item.name;
        m_View.itemNameText.text = m_Name;
        m_CoinTabFlag = coin_tab;

        if (item.type == eShopItemType.Coin)
        {
            Util.SetButtonClickListener(m_View.buyBtn, OnBuy);
            m_View.priceText.text = item.iapdata.price;
            m_View.thumbnailRoot.GetComponent<Image>().sprite = UIFactory.Instance().GetShopIcon(count);
        }
        else
        {
            if (item.type == eShopItemType.Maelstrom)
            {
                Util.SetButtonClickListener(m_View.buyBtn, OnMealStrom);
                // With an empty product ID the prefab's price text stays, but on non-coin-tab rows
                // Update overwrites priceText every frame anyway.
                if (item.iapdata.productid != string.Empty)
                {
                    m_View.priceText.text = item.iapdata.price;
                }
                m_View.thumbnailRoot.GetComponent<Image>().sprite = UIFactory.Instance().GetShopIcon(count);
                m_Index = 3;
            }
            else
            {
                if (item.type == eShopItemType.Twice)
                {
                    Util.SetButtonClickListener(m_View.buyBtn, OnTwice);
                    m_View.thumbnailRoot.GetComponent<Image>().sprite = UIFactory.Instance().GetShopIcon(count);
                    // shopID 2 and 3 map to Item1 and Item2, matching TimeStampType TWICE2 = 1 and
                    // TWICE3 = 2; Maelstrom's slot 3 matches MAELSTROM.
                    switch (item.shopID)
                    {
                        case 2:
                            m_Index = 1;
                            break;
                        case 3:
                            m_Index = 2;
                            break;
                    }
                }
            }
        }

        m_OpenFlag = true;
    }
    
    // 購入ボタンを押したとき
    private void OnBuy()
    {
        pushBtn = true;
    }

    private void Update()
    {
        // Coin-tab rows leave here before any timer work, so their priceText keeps the store price
        // set in Open.
        if (m_CoinTabFlag)
        {
            return;
        }
      
        if (!m_OpenFlag)
        {
            return;
        }

        // This must run before the cooldown check: the else branch then forces the button off,
        // whereas running it afterwards would re-enable the button during the cooldown.
        buyBtnInteractable();

        // Example: a stamp at 10:00 makes the item available after 14:00. A slot that was never
        // stamped holds DateTime's default year-1 value, so it is available at once.
        if ( DateTime.Now > ( ShopManager.GetTimeStamp(m_Index).AddHours(4)).AddMinutes(0))
        {
            m_View.priceText.text = m_Price.ToString();
            CoinImgVisible(true);
        }
        else
        {
            // The extra minute rounds the display up: at 12:30:20 against a 10:00 stamp, 14:01:00
            // minus now is 1:30:40, shown as "1:30" (Minutes padded to two digits, Hours not).
            DateTime afterTime = (ShopManager.GetTimeStamp(m_Index).AddHours(4)).AddMinutes(1);
            TimeSpan leftTimeSpan = afterTime - DateTime.Now;
            m_View.buyBtn.interactable = false;
            m_View.priceText.text = leftTimeSpan.Hours+":"+leftTimeSpan.Minutes.ToString("D2");  
            CoinImgVisible(false);
        }
    }

    private void OnTwice()
    {
        // index is the shopID (2 or 3); it goes to CoinTwiceUp and selects the analytics item (2
        // to 0, 3 to 1).
        int index = m_ShopItem.shopID;

        MedalMng.CoinCount(-m_ShopItem.price);
        DateTime date = DateTime.Now;
        ShopManager.instance.SetItemTime(m_Index, date.Year,date.Month,date.Day,date.Hour,date.Minute);

        GimmickMng.CoinTwiceUp(index);
        // Save runs only after both the coin deduction and the new timestamp are in place.
        LocalFileMng.Save();
        // This assumes the ShopListController sits exactly five parents above this plate; if the
        // hierarchy changes, GetComponent finds nothing and the call throws.
        this.gameObject.transform.parent.parent.parent.parent.parent.gameObject.GetComponent<ShopListController>().UpdateLists();

        //購入記録用（2:2倍 3:3倍）
        switch (index)
        {
            case 2: Analytics.ItemBuy(0);
                break;
            case 3: Analytics.ItemBuy(1);
                break;
        }
        SoundManager.PlaySE(AllSE.REGISTER, false);
    }
    /// <summary>
    /// Works the same way as OnTwice, but grants a Maelstrom. Analytics records it as item 2, as
    /// IapMng does.
    /// </summary>
    void OnMealStrom()
    {
        //購入
        MedalMng.CoinCount(-m_ShopItem.price);
        DateTime date = DateTime.Now;
        // m_Index is 3 here, set by Open for Maelstrom items.
        ShopManager.instance.SetItemTime(m_Index, date.Year, date.Month, date.Day, date.Hour, date.Minute);

        GimmickMng.MaelStromGet();
        LocalFileMng.Save();
        this.gameObject.transform.parent.parent.parent.parent.parent.gameObject.GetComponent<ShopListController>().UpdateLists();

        //購入記録用（2:メイルシュトローム）
        Analytics.ItemBuy(2);

        SoundManager.PlaySE(AllSE.REGISTER, false);
    }

    /// <summary>
    ///  購入ボタンの表示非表示
    /// </summary>
    private void buyBtnInteractable()
    {
        // 条件＆現在のコイン数によって
        switch (m_ShopItem.type)
        {
            // Twice depends on coins alone, while Maelstrom also requires that one is not already
            // held. Other types leave interactable unchanged.
            case eShopItemType.Twice:
                m_View.buyBtn.interactable = CheckNowCoin();
                break;
            case eShopItemType.Maelstrom:
                if ((GimmickMng.IsMaelStromHave()==false) && CheckNowCoin())
                {
                    m_View.buyBtn.interactable = true;
                }
                else
                {
                    m_View.buyBtn.interactable = false;
                }
                break;
        }
       
    }

    /// <summary>
    /// 現在のコインの所持数を比較してお金が足りるならtrueを返す 
    /// </summary>
    /// <returns></returns>
    bool CheckNowCoin()
    {
        // An equal amount counts as enough: price 200 with 200 medals returns true.
        if (m_Price <= MedalMng.GetTotalMedalNum())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ショップメダルの表示
    /// </summary>
    /// <param name="visible"></param>
    public void CoinImgVisible(bool visible)
    {
        // マエルシュトロームはメダル無し
        if (m_ShopItem.type == eShopItemType.Maelstrom)
        {
            return;
        }

        // The null check covers calls made before Open has created the view.
        if ( m_View != null ) 
        {
            m_View.coinImg.gameObject.SetActive(visible);
        }
    }
}
