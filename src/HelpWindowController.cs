/*
 * Shows a help window with a scrolling list of help texts, paged by a group of toggles. Init, or
 * Inits after a resume, saves the current touch focus and switches it to HELP, creates the window
 * prefab, wires the close button and the current toggle, sets the title, then positions the list
 * and fills its texts. A page change, caught by the toggle listener or by the check in Update,
 * reads the page number from the active toggle's name and moves the list to a fixed y offset.
 * Closing plays an animation once, then restores the saved focus and destroys this object.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// ヘルプウインドウコントローラ
/// </summary>
public class HelpWindowController : MonoBehaviour
{
    /// <summary>
    /// Window prefab created as a child of this object by Init or Inits; it must carry a
    /// HelpWindowView.
    /// </summary>
    public GameObject prefHelpWindow;
    /// <summary>
    /// List prefab created under the window's "null/mask/list" node on the first UpdateList call;
    /// it must carry a HelpWindowListView.
    /// </summary>
    public GameObject prefHelpList;

    /// <summary>
    /// Null until Init or Inits runs; UpdateList does nothing while it is null.
    /// </summary>
    private HelpWindowView m_View;
    private HelpWindowListView m_ListView;

    /// <summary>
    /// The toggle whose name gives the current page. It is replaced by the active toggle on each
    /// page change, so it can differ from the toggle that holds the OnToggle listener.
    /// </summary>
    private Toggle      m_Toggle;
    private ToggleGroup m_TglGroup;
    /// <summary>
    /// Last y offset from GetHelpScroll, written to the list node's local position.
    /// </summary>
    private float       m_PosY;
    private float       m_SkillPosY;
    /// <summary>
    /// Cleared by Init and Inits and set by the first Close; nothing here clears it again, so each
    /// window closes only once.
    /// </summary>
    private bool        m_CloseFlag;
    /// <summary>
    /// Focus that was active before the window opened; the close callback restores it.
    /// </summary>
    private TouchManager.Focus tFocus;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // The focus must be read before the switch to HELP, or the restore on close would return
        // to HELP itself.
        this.tFocus = TouchManager.GetFocus();
        TouchManager.ChangeFocus(TouchManager.Focus.HELP);
        //  ヘルプウィンドウプレハブインスタンス作成
        m_View = Util.InstantiateChild(transform, prefHelpWindow).GetComponent<HelpWindowView>();
        // The close button uses OnClose here; Inits wires OnCloses instead.
        Util.SetButtonClickListener(m_View.closeBtn, OnClose);
        //  トグルグループを取得する
        m_TglGroup = m_View.tglGroup.GetComponent<ToggleGroup>();
        //  トグル初期化
        m_Toggle = m_TglGroup.ActiveToggles().FirstOrDefault();
        // FirstOrDefault can return null if no toggle starts on, and AddListener would then throw.
        m_Toggle.onValueChanged.AddListener(OnToggle);
        //  クローズフラグ
        m_CloseFlag = false;

        //  タイトルを設定
        var title = m_View.transform.Find("null/title/Text_00");
        // The window prefab must contain this exact path, since Find gives null for a missing
        // child and the title could not be set.
        title.GetComponent<Text>().text = TextManager.GetText(TextTag.OptionMenuHelpName);

        // UpdateList must run first, because it creates the list view that HelpListView fills.
        UpdateList();
        HelpListView();
    }

    //  レジューム後の初期化 *****
    public void Inits()
    {
        // Same sequence as Init, but the window opens on the page of the toggle named btn_icon4
        // and closes through OnCloses.
        this.tFocus = TouchManager.GetFocus();
        TouchManager.ChangeFocus(TouchManager.Focus.HELP);
        m_View = Util.InstantiateChild(transform, prefHelpWindow).GetComponent<HelpWindowView>();
        Util.SetButtonClickListener(m_View.closeBtn, OnCloses);
        //  トグルグループを取得する
        m_TglGroup = m_View.tglGroup.GetComponent<ToggleGroup>();

        //  トグル初期化
        m_Toggle = m_TglGroup.transform.Find("btn_icon4").GetComponent<Toggle>();
        // isOn is set before the listener is added, so this change does not call UpdateList again.
        m_Toggle.isOn = true;
        m_Toggle.onValueChanged.AddListener(OnToggle);
        //  クローズフラグ
        m_CloseFlag = false;

        //  タイトルを設定
        var title = m_View.transform.Find("null/title/Text_00");
        title.GetComponent<Text>().text = TextManager.GetText(TextTag.OptionMenuHelpName);

        // With btn_icon4 on, UpdateList reads page 4 and places the list at y 3997.
        UpdateList();
        HelpListView();
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close(Action onAnimationEnd = null)
    {
        // The flag stops a second close from starting the animation or overwriting the focus
        // restore again.
        if (!m_CloseFlag)
        {
            // Set before the coroutine starts, so a back press in a later frame of the animation
            // cannot start a second close.
            m_CloseFlag = true;
            // The coroutine runs on this component, so the callback, and any Destroy inside it,
            // runs only after the animation has finished.
            StartCoroutine(Util.PlayAnimationAndWaitEnd(m_View.animator, m_View.closeHelpWindowName, () =>
            {
                // Focus is restored only after the close animation ends, so input to the view
                // underneath stays blocked while it plays.
                TouchManager.ChangeFocus(this.tFocus);
                onAnimationEnd?.Invoke() ;
            }));
            // The sound plays at once, not when the animation ends.
            SoundManager.PlaySE("BUTTON_MAIN");
        }
    }

    void Update()
    {
        // The back button counts only while HELP has focus, and it always closes through OnClose,
        // even for a window opened with Inits.
        if (TouchManager.BackBtn(TouchManager.Focus.HELP))
        {
            this.OnClose();
            return;
        }

        // Null before Init or Inits has run, so until then Update only checks the back button.
        if (m_Toggle != null)
        {
            // Also catches page changes from toggles other than the one holding the listener, and
            // follows the newly active toggle.
            if (!m_Toggle.isOn && m_TglGroup.AnyTogglesOn())
            {
                m_Toggle = m_TglGroup.ActiveToggles().FirstOrDefault();
                UpdateList();
            }
        }
    }

    /// <summary>
    /// リストを更新
    /// </summary>
    private void UpdateList()
    {
        if (m_View != null)
        {
            Regex rgx = new Regex("[^0-9]");
            // Every non-digit is stripped from the toggle name to get the page number, for example
            // "btn_icon4" gives 4. A name with no digits makes int.Parse throw.
            string no = rgx.Replace(m_Toggle.name, string.Empty);
            int n = int.Parse(no);
            // A page number outside the mapped range still shows the list, placed at y 0.
            m_PosY = GetHelpScroll(n);
            // 入力リストを作成
            if (m_ListView == null)
            {
                // The list is created only once, and after that it is only repositioned.
                m_ListView = Util.InstantiateChild(m_View.transform.Find("null/mask/list").transform, prefHelpList).GetComponent<HelpWindowListView>();
            }
            // The list node is moved to an absolute offset, so each page change replaces the
            // previous position and nothing builds up.
            m_View.transform.Find("null/mask/list").transform.localPosition = new Vector3(0f, m_PosY, 0f);

            // Init, Inits and each page change all play this sound, since they all pass through
            // here.
            SoundManager.PlaySE("BUTTON_MAIN");
        }
    }

    /// <summary>
    /// ヘルプ一覧の設定
    /// </summary>
    private void HelpListView()
    {
        // Does nothing until UpdateList has created the list view. The texts are fetched from
        // TextManager once per opening and are not refreshed when the page changes; only the list
        // position moves.
        if (m_ListView != null)
        {
            m_ListView.helpCoinNameText.text = TextManager.GetText(TextTag.HelpMenu_CoinTitle);
            m_ListView.helpNormalCoinNameText.text = TextManager.GetText(TextTag.HelpMenu_Coin_Normal);
            m_ListView.helpNormalCoinText.text = TextManager.GetText(TextTag.HelpMenu_Coin_NormalText);
            m_ListView.helpMonsterCoinNameText.text = TextManager.GetText(TextTag.HelpMenu_Coin_Monster);
            m_ListView.helpMonsterCoinText.text = TextManager.GetText(TextTag.HelpMenu_Coin_MonsterText);
            m_ListView.helpBonusCoinNameText.text = TextManager.GetText(TextTag.HelpMenu_Coin_Bonus);
            m_ListView.helpBonusCoinText.text = TextManager.GetText(TextTag.HelpMenu_Coin_BonusText);
            m_ListView.helpExpCoinNameText.text = TextManager.GetText(TextTag.HelpMenu_Coin_Exp);
            m_ListView.helpExpCoinText.text = TextManager.GetText(TextTag.HelpMenu_Coin_ExpText);
            m_ListView.helpWallCoinNameText.text = TextManager.GetText(TextTag.HelpMenu_Coin_Wall);
            m_ListView.helpWallCoinText.text = TextManager.GetText(TextTag.HelpMenu_Coin_WallText);
            m_ListView.helpLightingCoinNameText.text = TextManager.GetText(TextTag.HelpMenu_Coin_Lighting);
            m_ListView.helpLightingCoinText.text = TextManager.GetText(TextTag.HelpMenu_Coin_LightingText);
            m_ListView.helpGiftCoinNameText.text = TextManager.GetText(TextTag.HelpMenu_Coin_Gift);
            m_ListView.helpGiftCoinText.text = TextManager.GetText(TextTag.HelpMenu_Coin_GiftText);
            m_ListView.helpGodCoinNameText.text = TextManager.GetText(TextTag.HelpMenu_Coin_God);
            m_ListView.helpGodCoinText.text = TextManager.GetText(TextTag.HelpMenu_Coin_GodText);
            m_ListView.helpZeusCoinNameText.text = TextManager.GetText(TextTag.HelpMenu_Coin_Zeus);
            m_ListView.helpZeusCoinText.text = TextManager.GetText(TextTag.HelpMenu_Coin_ZeusText);
            m_ListView.helpLvupNameText.text = TextManager.GetText(TextTag.HelpMenu_LvUpTitle);
            m_ListView.helpLvupText.text = TextManager.GetText(TextTag.HelpMenu_LvUpText);
            m_ListView.helpCoinUpNameText.text = TextManager.GetText(TextTag.HelpMenu_LvUp_Coin);
            m_ListView.helpCoinUpText.text = TextManager.GetText(TextTag.HelpMenu_LvUp_CoinText);
            m_ListView.helpBigWaveNameText.text = TextManager.GetText(TextTag.HelpMenu_LvUp_BigWave);
            m_ListView.helpBigWaveText.text = TextManager.GetText(TextTag.HelpMenu_LvUp_BigWaveText);
            m_ListView.helpPrizeNameText.text = TextManager.GetText(TextTag.HelpMenu_PrizeTitle);
            m_ListView.helpPrizeSummonText.text = TextManager.GetText(TextTag.HelpMenu_PrizeText);
            m_ListView.helpPrizeAtkText.text = TextManager.GetText(TextTag.HelpMenu_PrizeLvText);
            m_ListView.helpSetNameText.text = TextManager.GetText(TextTag.HelpMenu_SetTitle);
            m_ListView.helpSetSlotText.text = TextManager.GetText(TextTag.HelpMenu_SetText);
            m_ListView.helpSetListText.text = TextManager.GetText(TextTag.HelpMenu_SetSlotText);
            m_ListView.helpSkillNameText.text = TextManager.GetText(TextTag.HelpMenu_SkillTitle);
            m_ListView.helpSkillText.text = TextManager.GetText(TextTag.HelpMenu_SkillText);
            m_ListView.helpSkillGiftupNameText.text = TextManager.GetText(TextTag.HelpMenu_Skill_Gift);
            m_ListView.helpSkillGiftupText.text = TextManager.GetText(TextTag.HelpMenu_Skill_GiftText);
            m_ListView.helpSkillLightingupNameText.text = TextManager.GetText(TextTag.HelpMenu_Skill_Lighting);
            m_ListView.helpSkillLightingupText.text = TextManager.GetText(TextTag.HelpMenu_Skill_LightingText);
            m_ListView.helpSkillWallUpNameText.text = TextManager.GetText(TextTag.HelpMenu_Skill_Wall);
            m_ListView.helpSkillWallUpText.text = TextManager.GetText(TextTag.HelpMenu_Skill_WallText);
            m_ListView.helpSkillBonusUpNameText.text = TextManager.GetText(TextTag.HelpMenu_Skill_Bonus);
            m_ListView.helpSkillBonusUpText.text = TextManager.GetText(TextTag.HelpMenu_Skill_BonusText);
            m_ListView.helpSkillZeusUpNameText.text = TextManager.GetText(TextTag.HelpMenu_Skill_Zeus);
            m_ListView.helpSkillZeusUpText.text = TextManager.GetText(TextTag.HelpMenu_Skill_ZeusText);
            m_ListView.helpSkillPowerHummerNameText.text = TextManager.GetText(TextTag.HelpMenu_Skill_PH);
            m_ListView.helpSkillPowerHummerText.text = TextManager.GetText(TextTag.HelpMenu_Skill_PHText);
            m_ListView.helpSkillHillNameText.text = TextManager.GetText(TextTag.HelpMenu_Skill_Coin);
            m_ListView.helpSkillHillText.text = TextManager.GetText(TextTag.HelpMenu_Skill_CoinText);
            m_ListView.helpSkillMaxText.text = TextManager.GetText(TextTag.HelpMenu_Skill_LvText);
            m_ListView.helpSkillSlotText.text = TextManager.GetText(TextTag.HelpMenu_Skill_SumText);
            m_ListView.helpRankingNameText.text = TextManager.GetText(TextTag.HelpMenu_RankingTitle);
            m_ListView.helpRankingText.text = TextManager.GetText(TextTag.HelpMenu_RankingText);
            m_ListView.helpRankingNumNumberText.text = TextManager.GetText(TextTag.HelpMenu_Ranking_TypeText);
            m_ListView.helpRankingTotalNameText.text = TextManager.GetText(TextTag.HelpMenu_Ranking_TotalTitle);
            m_ListView.helpRankingTotalText.text = TextManager.GetText(TextTag.HelpMenu_Ranking_TotalText);
            m_ListView.helpRankingAtkMonsterNameText.text = TextManager.GetText(TextTag.HelpMenu_Ranking_AtkTitle);
            m_ListView.helpRankingAtkMonsterText.text = TextManager.GetText(TextTag.HelpMenu_Ranking_AtkText);
            m_ListView.helpRankingAtkMonsterSlotText.text = TextManager.GetText(TextTag.HelpMenu_Ranking_AtkSlotText);

            // Last group of texts, set the same way as the groups above.
            m_ListView.helpJackPodNameText.text = TextManager.GetText(TextTag.HelpMenu_JackPodName);
            m_ListView.helpJackPodText.text = TextManager.GetText(TextTag.HelpMenu_JackPodText);
            m_ListView.helpJackPodStartText.text = TextManager.GetText(TextTag.HelpMenu_JackPodFallText);
        }
    }

    /// <summary>
    /// Handler for the close button and the back button; the object is destroyed only after the
    /// close animation ends.
    /// </summary>
    private void OnClose()
    {
        this.Close(() =>
        {
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Handler for the close button of a window opened with Inits.
    /// </summary>
    private void OnCloses()
    {
        this.Close(() =>
        {
            Destroy(gameObject);
            // Focus is restored again here, after Close has already done it in its callback.
            TouchManager.ChangeFocus(this.tFocus);
        });
    }


    /// <summary>
    /// The value is not read, so turning a toggle on and turning it off are handled the same way:
    /// the page always follows whichever toggle is active now.
    /// </summary>
    private void OnToggle(bool value)
    {
        // Follows the toggle that is on now, so Update sees no change and the page is not
        // updated twice.
        m_Toggle = m_TglGroup.ActiveToggles().FirstOrDefault();
        this.UpdateList();
    }

    private float GetHelpScroll(int no)
    {
        // Maps a page number from 0 to 6 to the list's y offset. Any other number gives 0.
        float posY = 0f;
        // Example: page 5 gives 6137, while page 7 or a negative number gives 0.
        switch (no)
        {
            case 0:
                posY = 22f;
                break;

            case 1:
                posY = 1660f;
                break;

            case 2:
                posY = 2359f;
                break;

            case 3:
                posY = 3229f;
                break;

            case 4:
                posY = 3997f;
                break;

            case 5:
                posY = 6137f;
                break;

            case 6:
                posY = 6986f;
                break;
        }
        return posY;
    }
}
