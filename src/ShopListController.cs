/*
 * Builds and drives the shop screen. Open instantiates the view, wires its buttons and tab toggle,
 * and fills a plate area with either the coin list or the daily special list from ShopManager.
 * UpdateList rebuilds those plates when the tab changes or the day rolls over. Each frame, Update
 * handles the back key, steps a two-state purchase sequence, and refreshes the countdown to the
 * special list's reset. The purchase sequence watches the plates' PushBtn flags and waits for
 * IapMng; while a purchase is pending, the back, tab and info handlers do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ShopListController : MonoBehaviour
{
    public GameObject prefShopList;                   // ショップ一覧プレハブ
    public GameObject prefShopListPlate;              // ショッページプレハブ(通常)
    public GameObject prefShopListMonsterPlate;       // ショッページプレハブ(モンスター)
    ShopListView                    m_View;                         // ショップ一覧View
    ShopListPlateController         m_Plate;                        // ショッページController
    ShopListMonsterPlateController  m_MonsterPlate;                 // モンスターページController
    /// <summary>
    /// true shows the special list, false the coin list.
    /// </summary>
    bool                                m_TagSelect;                    // タグ選択
    ToggleGroup                         m_TglGroup;                     // トグルグループ
    Toggle                              m_Toggle;                       // 特別/通常の切り替えボタン
    List<ShopManager.Shop>              m_ShopList;                     // ショップリスト
    /// <summary>
    /// Holds only plates built from prefShopListPlate, which purchaseSeq scans for a pressed
    /// button; monster plates handle their own buying and are not added.
    /// </summary>
    List<ShopListPlateController>       m_PlateList;
    /// <summary>
    /// 0 waits for a plate press and 1 waits for IapMng to finish; isPurchaseSeq treats any nonzero
    /// value as busy.
    /// </summary>
    int                                 m_PurchaseState;                // 未課金アイテム購入ステート



    // ショップ表示
    public void Open()
    {
        if (GameDebug.instance != null)
        {
            GameDebug.instance.gameObject.SetActive(false);
        }

        m_PurchaseState = 0;

        m_PlateList = new List<ShopListPlateController>();

        m_View = Util.InstantiateChild(this.transform, prefShopList).GetComponent<ShopListView>();

        Util.SetButtonClickListener(m_View.coinPlusBtn, OnCoinPlusBtn);
        Util.SetButtonClickListener(m_View.backBtn, OnBackBtn);
        Util.SetButtonClickListener(m_View.infoBtn, OnInfoBtn);

        m_View.infoBtn.gameObject.SetActive(false);
        m_View.coinPlusBtn.gameObject.SetActive(false);

        Transform tgl = m_View.tglGroup.transform;

        // 文言入力
        // 通常
        Transform coinText = tgl.Find("btn_coin/Text_00");
        coinText.gameObject.GetComponent<Text>().text = TextManager.GetText(TextTag.ShopMenu_Coin);
        // 特別
        Transform specialText = tgl.Find("btn_special/Text_00");
        specialText.gameObject.GetComponent<Text>().text = TextManager.GetText(TextTag.ShopMenu_Special);

        // 時間
        Transform timeText = m_View.transform.Find("time/Text_00");
        timeText.gameObject.GetComponent<Text>().text = TextManager.GetText(TextTag.Shop_MonsterChange);

        // Toggleからの呼び出し
        m_TglGroup = m_View.tglGroup.GetComponent<ToggleGroup>();
        // m_Toggle is the first toggle that is on when the view opens, and the last toggle that is
        // on is switched off. The listener is added only after that, so switching it off does not
        // call OnToggle.
        m_Toggle = m_TglGroup.ActiveToggles().FirstOrDefault();
        var two_toggle = m_TglGroup.ActiveToggles().LastOrDefault();
        two_toggle.isOn = false;
        m_Toggle.onValueChanged.AddListener(OnToggle);

        // Matches the tab the toggle setup leaves selected, so the shop opens on the special list.
        m_TagSelect = true;

        // 再起動後の同じ日は日付更新チェックで作られないのでここで作る
        if (ShopManager.Instance().GetSpecialShopList().Count == 0)
        {
            ShopManager.Instance().CreateMonster();
        }

        // リスト更新
        UpdateList();

        CoinBtnExclVisible(false);
        SpecialBtnExclVisible(false);
        InfoBtnExclVisible(false);

        // iPhoneXの場合調整
        Debug.Log("ShopListController Screen.width " + Screen.width + " Screen.height " + Screen.height);
        // Compares against two exact pixel sizes; any other size keeps the prefab layout.
        if ((Screen.width == 1125 && Screen.height == 2436) || (Screen.width == 375 && Screen.height == 812))
        {

            // Pulls the view's top and bottom edges 250 units inward.
            m_View.GetComponent<RectTransform>().offsetMax = new Vector2(0, -250.0f);
            m_View.GetComponent<RectTransform>().offsetMin = new Vector2(0,  250.0f);

            m_View.transform.Find("tab").GetComponent <RectTransform>().offsetMax = new Vector2(0, -10.0f); ;
            m_View.transform.Find("tab").GetComponent <RectTransform>().offsetMin = new Vector2(0,   0.0f);

            m_View.transform.Find("footer").transform.localPosition  = new Vector3(0, -340.0f, 0);
            m_View.transform.Find("footer").transform.localScale     = new Vector3(1,   -1.3f, 1);

            m_View.transform.Find("header").transform.localPosition  = new Vector3(0, 600.0f, 0);
            m_View.transform.Find("header").transform.localScale     = new Vector3(1, 1.3f, 1);
        }
    }

    // コイン数表示更新
    public void UpdateLists()
    {
        // Shows the same total as UpdateList; it is public so monster plates can refresh it after
        // a purchase.
        var number = MedalMng.GetTotalMedalNum();
        m_View.coinNumText.text = number.ToString();
    }

    // リスト更新
    void UpdateList()
    {
        // 各ボタンプレートの削除
        if (m_MonsterPlate != null || m_Plate != null)
        {
            Util.RemoveAllChildren(m_View.plateRoot);
        }

        // 通常
        if (m_TagSelect == false)
        {
            // リストのクリア
            m_PlateList.Clear();

            m_ShopList = ShopManager.Instance().GetCoinShopList();

            if (m_ShopList != null)
            {
                // 通常アイテム
                for (int i = 0; i < m_ShopList.Count; i++)
                {
                    var item = m_ShopList[i];
                    m_Plate = Util.InstantiateChild(m_View.plateRoot, prefShopListPlate).GetComponent<ShopListPlateController>();
                    // Coin plates receive their list position as their index.
                    m_Plate.Open(i, item, true);

                    m_PlateList.Add(m_Plate);
                }
            }
        }
        // 特別
        else
        {
            // リストのクリア
            m_PlateList.Clear();

            m_ShopList = ShopManager.Instance().GetSpecialShopList();

            if (m_ShopList != null)
            {
                // 特別アイテム

                // ショップ上のモンスターの表示
                for (int i = 0; i < m_ShopList.Count; i++)
                {
                    var item = m_ShopList[i];

                    if (item.type == eShopItemType.Monster)
                    {
                        m_MonsterPlate = Util.InstantiateChild(m_View.plateRoot, prefShopListMonsterPlate).GetComponent<ShopListMonsterPlateController>();
                        // Monster plates receive i + 1 and stay out of m_PlateList. For example,
                        // item 0 gets index 1, which the plate uses to store its purchase time
                        // and, after adding 3, to read it.
                        m_MonsterPlate.Open(i + 1, item);
                    }
                    // 討伐数２倍
                    else if (item.type == eShopItemType.Twice)
                    {
                        m_Plate = Util.InstantiateChild(m_View.plateRoot, prefShopListPlate).GetComponent<ShopListPlateController>();
                        // Twice and Maelstrom plates use the fixed indexes 6 and 7 instead of
                        // their list position, and they join m_PlateList so purchaseSeq can buy
                        // them.
                        m_Plate.Open(6, item, false);

                        m_PlateList.Add(m_Plate);
                    }
                    // マエルトロフィ
                    else if (item.type == eShopItemType.Maelstrom)
                    {
                        Debug.Log("maelstrom : " + item.price);
                        m_Plate = Util.InstantiateChild(m_View.plateRoot, prefShopListPlate).GetComponent<ShopListPlateController>();
                        m_Plate.Open(7, item, false);

                        m_PlateList.Add(m_Plate);
                    }
                }
            }
        }

        var number = MedalMng.GetTotalMedalNum();
        m_View.coinNumText.text = number.ToString();
    }

    // =============================================
    // リスナー
    // =============================================

    // コイン保有数プラスマイナスボタン
    void OnCoinPlusBtn()
    {
        if (m_View != null)
        {
            Debug.Log("Coin Plus");
        }
    }

    // 戻るボタン
    void OnBackBtn()
    {
        // 課金購入中は戻る処理無効
        if (isPurchaseSeq())
        {
            return;
        }

        if (m_View != null)
        {
            if (TouchManager.GetFocus() != TouchManager.Focus.SHOP)
            {
                return;
            }

            TouchManager.ChangeFocus(TouchManager.Focus.GAME);
            MelletiaBannerView.SetVisible(true);
            SoundManager.PlaySE("BUTTON_MAIN");
            LoadingUIMgr.Instance().CloseIndicator();

            // The view and its plates were instantiated under this object, so destroying it
            // removes the whole shop.
            Destroy(this.gameObject);
        }
    }

    // 特別/通常 切り替え
    void OnToggle(bool value)
    {
        // 課金購入中は戻る処理無効
        if (isPurchaseSeq())
        {
            return;
        }

        if (m_View != null)
        {
            // 特別（モンスター）
            if (value == true)
            {
                m_TagSelect = true;
                SoundManager.PlaySE("BUTTON_TAB");
            }
            // 通常
            else
            {
                m_TagSelect = false;
                SoundManager.PlaySE("BUTTON_TAB");
            }

            // Rebuilds on every change, including the one caused by the other toggle in the group
            // turning off.
            UpdateList();
        }
    }

    // インフォメーションボタン
    void OnInfoBtn()
    {
        // 課金購入中は戻る処理無効
        if (isPurchaseSeq())
        {
            return;
        }

        if (m_View != null)
        {
            Debug.Log("info");
        }
    }

    // 追加コイン取りのお知らせ
    public void CoinBtnExclVisible(bool visible)
    {
        if (m_View != null)
        {
            m_View.coinExclImg.gameObject.SetActive(visible);
        }
    }

    // モンスター取りのお知らせ
    public void SpecialBtnExclVisible(bool visible)
    {
        if (m_View != null)
        {
            m_View.specialExclImg.gameObject.SetActive(visible);
        }
    }

    // インフォメーションボタンのお知らせ
    public void InfoBtnExclVisible(bool visible)
    {
        if (m_View != null)
        {
            m_View.infoExclImg.gameObject.SetActive(visible);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Whenever the back key fires, the rest of Update is skipped for that frame, even if
        // OnBackBtn returns without closing.
        if (TouchManager.BackBtn(TouchManager.Focus.SHOP))
        {
            OnBackBtn();
            return;
        }

        // 課金関連
        purchaseSeq();

        if (m_View != null)
        {
            // Special(モンスター)選びの場合
            if (m_TagSelect == true)
            {
                // 日付更新チェック
                if (ShopManager.DayTime.Date == System.DateTime.Now.Date)
                {
                    System.DateTime lestTime = System.DateTime.Now;

                    // 時間のズレにより23時59分でストップするため1分ずらす
                    lestTime = lestTime.AddMinutes(-1);
                    m_View.lestTimeText.transform.parent.gameObject.SetActive(true);
                    // リセットまでの残り時間の表示
                    string lest = string.Format(TextManager.GetText(TextTag.Shop_MonsterTime), (23 - lestTime.Hour), (59 - lestTime.Minute));

                    // True only during the first minute after midnight, when the shifted time
                    // falls on 23:59 of the previous day; 24 and 0 replace the 0 and 0 the
                    // subtraction would give.
                    if (lestTime.Hour == 23 && lestTime.Minute == 59)
                    {
                        lest = string.Format(TextManager.GetText(TextTag.Shop_MonsterTime), 24, 0);
                    }

                    m_View.lestTimeText.text = lest;

                }
                // DayTimeの日付が保存されている日付と異なる場合(ここに入らないとモンスターがリセットされないので面倒だが呼んでおく)
                else
                {
                    // モンスターのリセットまでの時間表示
                    m_View.lestTimeText.transform.parent.gameObject.SetActive(true);
                    // リセットまでの残り時間の表示
                    string lest = string.Format(TextManager.GetText(TextTag.Shop_MonsterTime), 0, 0);
                    m_View.lestTimeText.text = lest;

                    Debug.Log("ShopListController Day");
                    // New monsters are created and the plates rebuilt at once, so the new list
                    // appears in the same frame.
                    ShopManager.instance.CreateMonster();

                    UpdateList();
                }
            }
            else
            {
                m_View.lestTimeText.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    // 課金購入のシーケンス
    void purchaseSeq()
    {
        switch(m_PurchaseState)
        {
            // 選択アイテムを調べる
            case 0:
                // Takes the first pressed plate in list order. The inner break leaves only the for
                // loop, and the outer break ends the case.
                if (m_PlateList.Count > 0)
                {
                    // どのPlateが選択されたか
                    for (int i = 0; i < m_PlateList.Count; i++)
                    {
                        // 選択されたのでItemで購入
                        if (m_PlateList[i].PushBtn == true)
                        {
                            // productIDはIDに含まれた名前
                            var item = m_PlateList[i].GetItem;
                            // Buys by the product ID in the item's iapdata; the state becomes 1 in
                            // the same frame.
                            IapMng.Buy(item.iapdata.productid);
                            ++m_PurchaseState;
                            break;
                        }
                    }
                }
                break;

            // 購入終了
            case 1:
                if (IapMng.IsBuyEnd() == true)
                {
                    // Every PushBtn flag is cleared whether or not the purchase succeeded, so the
                    // same press is not bought again.
                    for (int i = 0; i < m_PlateList.Count; i++)
                    {
                        m_PlateList[i].PushBtn = false;
                    }

                    // Only the coin count is refreshed; the plates are not rebuilt.
                    UpdateLists();

                    // 購入結果を見る
                    m_PurchaseState = 0;
                }

                break;
        }
    }

    // コイン購入に関する処理チェック
    bool isPurchaseSeq()
    {
        bool ret = false;
        if (m_PurchaseState != 0)
        {
            ret = true;
        }

        return ret;
    }
}
