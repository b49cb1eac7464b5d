/*
 * Options window that creates its view from a prefab in Init, which must run before any button or
 * Close works, and opens help or name-change child windows on request. Update closes the window on
 * a back press and watches the name dialog: once it reports closed, its name is copied into
 * BCProfile, passed to ServiceMng.ChangeName and Fdb.SetUserName, saved with
 * LocalFileMng.BaseSave, and the dialog is destroyed. Closing plays the view's close animation and
 * then destroys the whole window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

/// <summary>
/// オプションウィンドウ操作クラス
/// </summary>
public class OptionWindowController : MonoBehaviour {
 
    public GameObject prefOptionView;
    public GameObject prefHelpView;
    public GameObject prefChangeNameView;

    OptionWindowView m_View;
    HelpWindowController m_HelpView;
    NameUI              m_ChangeNameView;
    /// <summary>
    /// Guards Close so the animation and its callback start only once; only Init clears it.
    /// </summary>
    private bool m_CloseFlag;
    /// <summary>
    /// Marks a closed name dialog as handled so its result is not applied again before the
    /// destroyed object reads as null.
    /// </summary>
    private bool m_ChangeNameFlag;
 
    public OptionWindowController()
    {
    }
    
    public void Init()
    {
        // ウィンドウViewの生成
        GameObject objView = Util.InstantiateChild( transform, prefOptionView);
        m_View = objView.GetComponent<OptionWindowView>();

        // 閉じるボタンリスナー設定
        Util.SetButtonClickListener(m_View.closeBtn, OnClose);
        
        // ヘルプボタンリスナー設定
        Util.SetButtonClickListener(m_View.helpBtn, OnHelp);

        // 名前を変えるボタンリスナー設定
        Util.SetButtonClickListener(m_View.changeNameBtn, OnChangeName);

        // タイトルテキスト設定
        m_View.titleText.text = TextManager.GetText(TextTag.OptionMenuName);

        // ヘルプボタンテキスト設定   
        m_View.helpText.text = TextManager.GetText(TextTag.OptionMenuHelpName);

        // 名前を変えボタンテキスト設定    
        m_View.changeNameText.text = TextManager.GetText(TextTag.OptionMenuChangeName);

        m_CloseFlag = false;
    }


    /// <summary>
    /// OnCloseアニメ再生
    /// </summary>
    public void Close(Action onAnimationEnd = null)
    {
        if (m_CloseFlag == false)
        {
            m_CloseFlag = true;
        
            StartCoroutine(
                Util.PlayAnimationAndWaitEnd( m_View.animator, m_View.closeWindowName, () =>
                {
                    if (onAnimationEnd != null)onAnimationEnd();
                })
            );
        }
        // The sound plays on every call, even when the close animation is already running.
        SoundManager.PlaySE("BUTTON_MAIN", false);
    }


    private void OnClose()
    {
        // 親ウィンドウにフォーカスを戻す
        TouchManager.ChangeFocus(TouchManager.Focus.GAME);
        SoundManager.PlaySE("BUTTON_MAIN", false);

        // オプションウィンドウクローズアニメ再生
        Close(() =>
        {
            // オブジェクト削除(このウィンドウの処理はここで終わり)
            Destroy(this.gameObject);
        });
    }
    
    private void OnHelp()
    {
        // Only one help window is created; while m_HelpView is not null, further presses do
        // nothing.
        if( m_HelpView == null )
        {
            // ウィンドウViewの生成
            GameObject objView = Util.InstantiateChild( transform, prefHelpView);
            m_HelpView = objView.GetComponent<HelpWindowController>();
            m_HelpView.Init();
            SoundManager.PlaySE("BUTTON_MAIN", false);
        }
    }

    private void OnChangeName()
    {

        // Clearing the flag lets Update handle this new dialog when it reports closed.
        m_ChangeNameFlag = false;

        GameObject objView = Util.InstantiateChild(transform, prefChangeNameView);
        m_ChangeNameView   = objView.GetComponent<NameUI>();    
        SoundManager.PlaySE("BUTTON_MAIN", false);
    }   


    private void Update()
    {
        //戻る
        if (TouchManager.BackBtn(TouchManager.Focus.OPTION))
        {
            OnClose();
            return;
        }
        // NameUI sets IsClose on both the OK and back paths; after back, Name is the current
        // profile name, so the same value is stored and passed on again.
        if( m_ChangeNameView != null && !m_ChangeNameFlag && m_ChangeNameView.IsClose() ) {
            BCProfile.Name = m_ChangeNameView.Name;
            ServiceMng.ChangeName(BCProfile.Name);
            Fdb.SetUserName(BCProfile.Name);

            LocalFileMng.BaseSave();
            m_ChangeNameFlag = true;
            Debug.Log(BCProfile.Name);
            // Destroys the dialog's host object; NameUI has already destroyed the dialog UI it
            // instantiated.
            Destroy(m_ChangeNameView.gameObject);
            SoundManager.PlaySE("BUTTON_MAIN", false);
        }
    }
}
