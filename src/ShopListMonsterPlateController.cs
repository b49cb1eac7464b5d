/*
 * Shows one monster offer from the special shop list and buys it with in-game coins. Open fills
 * the plate from MonsterTbl and from the skill data gathered through MonsterStatus, then registers
 * the buy handler. Update checks the buy button every frame against the coin total and the
 * purchase timestamp ShopManager keeps for this slot, so a monster bought today shows SOLD OUT
 * until the date changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ShopListMonsterPlateController : MonoBehaviour
{
    public GameObject prefShopMonsterPlate;       // ショッページプレハブ(モンスター)
    public GameObject prefMonsterThumbnail;       // モンスター絵柄プレハブ
    public GameObject prefMonsterComposition;     // モンスター編成プレハブ
    public GameObject prefMonsterAcquisition;     // モンスター獲得プレハブ

    public Transform m_CanvasRoot;

    ShopListMonsterPlateView m_View;
    MonsterThumbnailController m_Thumb;
    MonsterData monster;

    int m_CoinNum;      // ボタンと金貨取得枚数のずれが出てしまうので修正
    int m_Price;        // 価格
    /// <summary>
    /// Next free skill icon slot; it starts at 0 and only increases inside Open.
    /// </summary>
    int m_SkillIconCount;
    ShopManager.Shop m_Shop;
    /// <summary>
    /// Slot number from ShopListController (list position + 1); used as given when storing the
    /// purchase time, and with 3 added when reading it back.
    /// </summary>
    int  m_Index;

    // インスタンス生成時に処理が実行される関数
    public void Open(int index, ShopManager.Shop item)
    {
        m_Shop = item;
        m_CoinNum = item.price;
        m_Price = item.price;

        // For monster items, shopID is used as the monster ID when looking up the table.
        monster = MonsterTbl.Instance.GetData(item.shopID);

        
        m_View = Util.InstantiateChild(this.transform, prefShopMonsterPlate).GetComponent<ShopListMonsterPlateView>();
        m_View.nameText.text = monster.Name;
        m_View.atkText.text  = "" + monster.AtkBase;
        
        m_View.coinText.text = item.price + "";

        m_Thumb = Util.InstantiateChild(m_View.thumbnailRoot, prefMonsterThumbnail).GetComponent<MonsterThumbnailController>();
        m_Thumb.Init(monster.ID);
        m_Thumb.SetAtkInfoVisible(false);

        m_Index = index;


        MonsterStatus.SInfo info = MonsterStatus.GetMonsterInfo(new CryptInt(monster.ID));
        MonsterStatus.SetMonsterSkillData(MonsterTbl.Instance.GetData(monster.ID));
        List<int> skillList = MonsterStatus.GetMonsterSkillData();

        // スキルアイコン4個以上出ない。そのためスキル表示数が4以下だった場合４個目のスキルアイコン以降を削除する
        for (int j = 0; j < skillList.Count; j++)
        {
            // スキルを持っている場合アイコン表示
            if (skillList[j] != 0)
            {
                m_View.skillIcon[m_SkillIconCount].IconImg.sprite = UIFactory.Instance().GetMonsterSkillIcon(j);
                m_View.skillIcon[m_SkillIconCount++].IconText.text = skillList[j].ToString();
            }

            // スキル取得数が4以下だったらスキルアイコンを４以下にする
            if (j == 6 && m_SkillIconCount != 4)
            {
                for (int l = m_SkillIconCount; l < 4; l++)
                {
                    m_View.skillIcon[l].IconImg.gameObject.SetActive(false);
                }
            }
        }


        UpdateList();
    }

    // Update is called once per frame
    void Update()
    {
        // 所持金が購入する金額以下だったら選択不可
        if (CheckNowCoin() == true)
        {
            m_View.buyBtn.interactable = true;


        }
        else
        {
            m_View.buyBtn.interactable = false;
        }

        // 購入可能モンスターがあるかチェック
        if (ShopManager.GetTimeStamp(m_Index + 3).Date != System.DateTime.Now.Date)
        {
            // 金額を再設定
            m_View.coinText.text = "" + m_Price;
            // お金のImageを戻す(ソールドアウト時に消している)
            CoinImgVisible(true);
        }
        else
        {
            // This runs after the coin check above, so on a sold-out day the button stays disabled
            // whatever the coin total.
            m_View.buyBtn.interactable = false;

            // 購入できない場合文言変更
            m_View.coinText.text = "SOLD OUT";
            // お金のImageを非描画
            CoinImgVisible(false);
        }
    }

    // リストの更新
    void UpdateList()
    {
        int number = MedalMng.GetTotalMedalNum();
        // A shortfall disables the button but still registers the handler, so Update can re-enable
        // buying once coins suffice.
        if (number < m_Price)
        {
            // ボタンを選択不能にする(コインが足りるとUpdateで選択できるようになるので購入処理は登録しておく)
            m_View.buyBtn.interactable = false;
            Util.SetButtonClickListener(m_View.buyBtn, OnMonsterBuy);
        }
        else
        {
            if (m_Shop.limit_flag == false)
            {
                // ボタンの選択できるようにする
                Util.SetButtonClickListener(m_View.buyBtn, OnMonsterBuy);
            }
            else
            {
                // ボタンを選択できないようにする(上記関数を使用すると選択できない処理を消してしまう)
                m_View.buyBtn.interactable = false;
            }
        }
    }

    // ボタンを選択した際に読み込まれる処理
    void OnMonsterBuy()
    {
        var scroll = this.gameObject.transform.parent.parent.parent.parent.parent.parent;

        // コインを減らす
        MedalMng.CoinCount(-m_CoinNum);

        MonsterStatus.ReqMonster(new CryptInt(monster.ID), new CryptInt(1));

        // 購入日付を入力する
        System.DateTime dt = System.DateTime.Now;
        // The purchase time is stored in slot m_Index, and LocalFileMng.Save then persists it
        // together with the reduced coin count.
        ShopManager.instance.SetMonsterTime(m_Index, dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);

        LocalFileMng.Save();

        // 数値の更新
        this.gameObject.transform.parent.parent.parent.parent.parent.gameObject.GetComponent<ShopListController>().UpdateLists();

        // 選択不能にする
        UpdateList();

        // 購入音
        SoundManager.PlaySE("REGISTER");

    }

    // 所持金が価格を上回っているか
    bool CheckNowCoin()
    {
        // Requires a total strictly above the price; for example, a price of 100 needs 101 coins,
        // and with exactly 100 the button is disabled.
        if (m_Price < MedalMng.GetTotalMedalNum())
        {
            return true;
        }

        return false;
    }

    // お金マークの表示/非表示
    void CoinImgVisible(bool visible)
    {
        if (m_View != null)
        {
            m_View.coinImg.gameObject.SetActive(visible);
        }
    }
}
