/*
 * Rotates one banner slot through an AdMob banner, a MelletiaAd banner and an iAd state that shows
 * neither, in the order and for the durations that MelletiaAd's ad list gives. At Start the static
 * settings in MelletiaBannerViewIni are copied into the singleton MelletiaBannerView. Start then
 * builds the AdMob banner once and creates the MelletiaAd banner. Each frame Update polls the
 * current ad and counts down its display time unless the banner has been clicked. It moves to the
 * next ad when the time runs out or MelletiaAd.Exec reports the end. Disp keeps the two banners
 * from showing together, and the static methods let other code hide, resume or query the rotation
 * through the one instance.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;


/**
 * @file
 * PROPE用、バナー広告クラス
 *
 * @note
 *  iAD、AdMob、PROPE広告、を切り替えて表示する。
 *  固定サイズを使用する。
 **/

public class MelletiaBannerViewIni
{
    //! 縦のサイズ指定
    public static int m_IniBannerHeightSize;
    
    //! PROPE管理ID
    public static int m_IniMelletiaAppliID = 25;

    //! バナー位置
    public static MelletiaBannerView.ePosType m_IniPosType = MelletiaBannerView.ePosType.BottomCenter;
    
    //! iAdで横の解像度を強制的に調整するか?
    public static bool m_IniBannerHeightiAdAdjust = true;
    
    //! AdMob用広告ユニットID
    public static string m_IniAdMobPublisherID_IOS   = "YOUR_ADMOB_IOS_AD_UNIT_ID";
    /// <summary>
    /// Start picks the iOS ID only on IPhonePlayer, so every other platform, the editor included,
    /// gets the Android ID, and the chosen ID is also passed to MelletiaAd.Create.
    /// </summary>
    public static string m_IniAdMobPublisherID_ANDROID = "YOUR_ADMOB_ANDROID_AD_UNIT_ID";

    //! iAdのサイズ
    public static MelletiaBannerView.eSizeType m_IniSizeType_iAd = MelletiaBannerView.eSizeType.iAd_Portrait;

    //! AdMobのサイズ
    public static MelletiaBannerView.eSizeType m_IniSizeType_AdMob = MelletiaBannerView.eSizeType.AdMob_320x50;

    //! PROPEのサイズ
    public static MelletiaBannerView.eSizeType m_IniSizeType_MelletiaAd = MelletiaBannerView.eSizeType.MelletiaAd_320x50; 

    //! パロペ広告クリック無効
    public static bool m_IniMelletiaAdParentGate = false; 

}

/*!
 * @brief PROPE用のバナー広告クラス
 */
public class MelletiaBannerView : MonoBehaviour
{
    // implements Singleton
	private static MelletiaBannerView s_Instance = null;
    
	/////////////////////////////////////////////////////////////////////////////////////////////////////
	// ステート管理
	/////////////////////////////////////////////////////////////////////////////////////////////////////

    // "広告表示"ステート
    private enum eState
    {
        iAd,    //!< iAd
        AdMob,  //!< AdMob
        Melletia,  //!< MELLETIA
        
        /// <summary>
        /// None is the start state and the one setVisible(true) returns to; while in it Update asks
        /// MelletiaAd for the first ad again, and Disp changes nothing.
        /// </summary>
        None,   //!< なし
    };
    
    //! 初期ステート
    private eState m_State = eState.None;

    // Admob広告表示ステート
    private enum eAdmobIosState
    {
        /// <summary>
        /// Result of one Update_AdMob poll, derived from the two flags the AdMob callbacks set.
        /// </summary>
        Failed,         //!< 失敗
        Success,        //!< 成功
        Load,    //!< ロード中
    };


    /////////////////////////////////////////////////////////////////////////////////////////////////////
    // 初期設定
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    
    //! AdMob用パブリッシャーID
    private string m_AdMobPublisherID;
    
    //! AdMob用バナー広告クラス
    private BannerView m_BannerView;

    //! AdMob Success通知コールバック関数
    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        // If both this and the failure flag end up set, Update_AdMob reports Success, because it
        // checks this one first.
        m_AdmobRecieve = true;
    }
    
    //! AdMob Failed通知コールバック関数
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // Both flags are cleared only in Start_AdMob before the banner is built, which happens
        // once, so a reported failure stays reported on later AdMob turns.
        m_AdmobFailed = true;
    }
    
    //! AdMob Success通知処理
    private bool m_AdmobRecieve = false;
    
    //! AdMob Failed通知処理
    private bool m_AdmobFailed = false;
    
    //! AdMob 生成完了
    private bool m_admob_create = false;

    //! バナー位置
    public enum ePosType
    {
        /// <summary>
        /// Only the top or bottom half of this reaches AdMob; MelletiaAd.Create receives the enum
        /// as its int, from TopLeft 0 through BottomRight 5.
        /// </summary>
        TopLeft,        //!< 左上
        TopCenter,      //!< 中央上
        TopRight,       //!< 右上
        BottomLeft,     //!< 左下
        BottomCenter,   //!< 中央下
        BottomRight,    //!< 右下
    };
    
    //! サイズ
    public enum eSizeType
    {
		iAd_Portrait,       //!< iAd 縦持ち
		iAd_Landscape,      //!< iAd 横持ち
        
		AdMob_320x50,       //!< AdMob
		AdMob_300x250,      //!< AdMob
		AdMob_468x60,       //!< AdMob
		AdMob_728x90,       //!< AdMob
    
		MelletiaAd_320x50,     //!< MelletiaAd
		MelletiaAd_728x90,     //!< MelletiaAd
    };
    
    //! バナー位置
    private ePosType m_PosType = ePosType.BottomCenter;
    
    //! サイズ
    private eSizeType m_SizeType_AdMob = eSizeType.AdMob_320x50;
    
    //! サイズ
    private int m_BannerHeightSize = 0;
    
    //! iAd作成サイズ保持
    private Vector2    m_iAdSize;

    /////////////////////////////////////////////////////////////////////////////////////////////////////
    // その他
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    
    //! デバイス向き判定用
    private DeviceOrientation m_MelletiaDeviceOrientation;
    /// <summary>
    /// Taken from the same GameObject in Awake; it draws in OnGUI, supplies the ad list to NextAd
    /// and reports banner clicks.
    /// </summary>
    private MelletiaAd m_MelletiaAd = null;

    //! 広告リストのインデックス
	private int m_ad_idx;
	
	//! 広告の表示時間を監視する
	private float m_ad_timer;

	//! 表示フラグ
	private bool m_visible = true;


    /////////////////////////////////////////////////////////////////////////////////////////////////////

	//! 初期化処理
    void Awake()
    {
		// implements Singleton

		if (null == s_Instance) {
			// 自分自身をセット
			s_Instance = this;
			// scene遷移での、インスタンス破棄を防ぐ
			DontDestroyOnLoad(this.gameObject);
		} else if (this != s_Instance) {
			// 破棄する
			Destroy(this.gameObject);
		}

		// MelletiaAd must sit on the same GameObject. Start, Update, OnGUI and OnDestroy use it
		// without a null check.
		m_MelletiaAd = this.gameObject.GetComponent("MelletiaAd") as MelletiaAd;
	}

	
	//! 開始処理
    void Start()
    {
        // ADMOB用設定
        m_AdMobPublisherID = Application.platform == RuntimePlatform.IPhonePlayer
            ? MelletiaBannerViewIni.m_IniAdMobPublisherID_IOS : MelletiaBannerViewIni.m_IniAdMobPublisherID_ANDROID;

        // サイズ指定
        m_SizeType_AdMob       = MelletiaBannerViewIni.m_IniSizeType_AdMob;
        // These copies are read once, by Start_AdMob and Start_MelletiaAd below, so changing
        // MelletiaBannerViewIni after Start does not affect the banners already built.
        m_PosType              = MelletiaBannerViewIni.m_IniPosType;
        m_BannerHeightSize     = MelletiaBannerViewIni.m_IniBannerHeightSize;

		// The UID is set before Start_MelletiaAd calls Create.
		MelletiaAd.SetMelletiaUID(MelletiaBannerViewIni.m_IniMelletiaAppliID);

        // AdMob初期化
        Start_AdMob();
        
        // PROPE初期化
        Start_MelletiaAd();
        
        // 有効な広告に切り替え
        Disp(m_State);
    }

	//! 破棄処理
    void OnDestroy()
    {
        // AdMob用の非表示化
        m_BannerView.Hide();
        m_BannerView.Destroy();
        
        // PROPE用の非表示化
        m_MelletiaAd.Hide();
    }

	//! 更新処理
    void Update() {

		// While hidden, nothing advances: the timer, the orientation check and MelletiaAd.Exec all
		// wait until SetVisible(true).
		if( !m_visible )  return;

		// If MelletiaAd returns no first ad, the state stays None and this repeats on the next
		// frame.
		if( m_State == eState.None ){
			NextAd ();
		}

        // 広告種に応じて更新
        switch( m_State )
        {
            case eState.iAd:

				// Update_iAd always returns false, so the timer is set to 0 here; unless the
				// banner is clicked, the countdown below takes it below 0 and NextAd leaves the
				// iAd state in the same frame.
				if( !Update_iAd() ){
					//失敗
					m_ad_timer = 0.0f;
				}

                break;

            case eState.AdMob:
                eAdmobIosState ret = Update_AdMob();
                
                // 失敗
                if( ret == eAdmobIosState.Failed )
                {
                    // A failed load zeroes the timer, so unless the banner is clicked this AdMob
                    // turn ends in the same frame, as in the iAd case.
                    m_ad_timer = 0.0f;
                }

                // 成功
                if( ret == eAdmobIosState.Success )
                {
                    // The Melletia banner that covered the load is hidden; this repeats every
                    // frame while the success flag stays set.
                    m_MelletiaAd.Hide();
                }
 
                // ロード
                if( ret == eAdmobIosState.Load )
                {
                    // While AdMob is still loading, the Melletia banner is shown. It is hidden once
                    // the load succeeds.
                    m_MelletiaAd.Show();
                }
                                
                break;

            // A Melletia turn ends only through the timer or MelletiaAd.Exec below.
            case eState.Melletia:
            	break;
        }

        // バナーが押されていなければ広告の表示時間カウント
        if( !IsBannerClick() )
        {
	        // Time.deltaTime is scaled, so a timeScale of 0 freezes the countdown, and a click
	        // pauses it entirely.
	        m_ad_timer -= Time.deltaTime;
        }

        // デバイスの向きが縦横か変わったならば解像度を再計算
        if ( m_MelletiaDeviceOrientation != Input.deviceOrientation )
        {
            // Saved so the rect is recomputed once per orientation change rather than every frame;
            // the field starts at the enum's default, so the first frame with any other
            // orientation recomputes too.
            m_MelletiaDeviceOrientation = Input.deviceOrientation;

            // iAd対応ならば、次のiAd生成時に作り直す
            bool b_Done = false;
            if( !b_Done )
            {
                m_MelletiaAd.CalcRect( -1 );
            }
        }
        
		// Exec runs every visible frame whatever the state; both its false return and an expired
		// timer advance to the next ad.
		if( !m_MelletiaAd.Exec() ){
			// 広告の表示終了
			NextAd ();
		}else if( m_ad_timer < 0.0f ){
			// 時間で広告表示終了
			NextAd ();
		}
    }

	//! 描画処理
    void OnGUI()
    {
		// デプス値は下げる
		GUI.depth = -1000;
        
        // A lower GUI.depth draws in front of OnGUI output from scripts with a higher depth, so
        // the Melletia banner sits above other immediate-mode GUI.
        m_MelletiaAd.Draw();
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////
    // iAd API
    /////////////////////////////////////////////////////////////////////////////////////////////////////

	//! 初期化
    void Start_iAd()
    {
    }

	//! 更新
    bool Update_iAd()
    {
        return false;
    }
    
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    // AdMob API
    /////////////////////////////////////////////////////////////////////////////////////////////////////

	//! 初期化
    void Start_AdMob()
    {
		// Prevents a second BannerView; m_admob_create is set only after the load has been started
		// below.
		if( m_admob_create ){
			// すでに生成済み
			return;
		}

		int size = 0;
        // サイズとピクセルを変換
		switch( m_SizeType_AdMob ){
		case eSizeType.AdMob_320x50:   size = 0; break;
		case eSizeType.AdMob_300x250:  size = 1; break;
		case eSizeType.AdMob_468x60:   size = 2; break;
		case eSizeType.AdMob_728x90:   size = 3; break;
		}

		// AdMob gets only Top or Bottom here, so left, center and right map alike; for example
		// BottomLeft and BottomRight both give AdPosition.Bottom.
		AdPosition pos = AdPosition.Top;

		// 設定の位置から上か下を決める
        // 位置計算
        switch( m_PosType ){
          case ePosType.TopLeft:      pos = AdPosition.Top; break;
          case ePosType.TopCenter:    pos = AdPosition.Top; break;
          case ePosType.TopRight:     pos = AdPosition.Top; break;
          case ePosType.BottomLeft:   pos = AdPosition.Bottom; break;
          case ePosType.BottomCenter: pos = AdPosition.Bottom; break;
          case ePosType.BottomRight:  pos = AdPosition.Bottom; break;
        }

		// フラグリセット.
	    m_AdmobRecieve = false;
	    m_AdmobFailed = false;

        // バナーの作成
       	m_BannerView = new BannerView(m_AdMobPublisherID, AdSize.Banner, pos);
      	// コールバック登録.
        m_BannerView.OnAdLoaded += HandleOnAdLoaded;
        m_BannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        // 通信開始.
        AdRequest request = new AdRequest.Builder().Build();
        // The request starts only after both handlers are attached and both flags cleared, so the
        // callbacks record its outcome; Show makes the banner visible before it has loaded, and
        // Disp later hides or shows it per state.
        m_BannerView.LoadAd(request);
		m_BannerView.Show();

		m_admob_create = true;
    }

	//! 更新
    MelletiaBannerView.eAdmobIosState Update_AdMob()
    {
        // On failure the AdMob banner is hidden here, and Update then zeroes the timer.
        if( m_AdmobRecieve ){
            return eAdmobIosState.Success;
        }else if( m_AdmobFailed ){
        	// 失敗した
			m_BannerView.Hide();
            return eAdmobIosState.Failed;
        }else{
            // 取得中
            return eAdmobIosState.Load;
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////
	// MELLETIA API
    /////////////////////////////////////////////////////////////////////////////////////////////////////

	//! 初期化
    void Start_MelletiaAd()
    {
		// Passes the ad unit ID chosen in Start and the position as an int, for example
		// BottomCenter as 4; Awake must have found MelletiaAd before this runs.
		m_MelletiaAd.Create(m_AdMobPublisherID, (int)m_PosType, m_BannerHeightSize,MelletiaBannerViewIni.m_IniMelletiaAdParentGate);
    }


	//! 広告表示に関する情報を取得：サイズや表示時間など
	private void NextAd()
	{
		// 次の広告を取得
		MelletiaAdConf.AdType adtype = null;
		// The first pick after start or resume comes from GetAdTypeFirst; later picks pass
		// m_ad_idx by ref, so MelletiaAd can move the list position kept here.
		if (m_State == eState.None ){
			adtype = m_MelletiaAd.GetAdTypeFirst ();
		}else{
			adtype = m_MelletiaAd.GetAdTypeNext (ref m_ad_idx);
		}
		// A null result changes nothing, so Update retries on the next frame whenever the state is
		// None or the timer has run out.
		if (adtype != null) {
			// 広告の切り替え
			if (adtype.ad_type == MelletiaAdConf.eAdType.iAd) {
				m_State = eState.iAd;
			}else if (adtype.ad_type == MelletiaAdConf.eAdType.Admob) {
				m_State = eState.AdMob;
			}else if (adtype.ad_type == MelletiaAdConf.eAdType.Pprope ||
						adtype.ad_type == MelletiaAdConf.eAdType.Gprope ||
						adtype.ad_type == MelletiaAdConf.eAdType.Basic) {
				// Three ad types share the Melletia display state.
				m_State = eState.Melletia;
			}
			// Disp runs even when ad_type matched none of the branches, which re-applies the
			// previous state; time_sec then restarts the countdown, so a value of 30 gives 30
			// seconds of scaled time.
			Disp (m_State);

			// 表示時間
			m_ad_timer = adtype.time_sec;
		}
	}

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    //! 広告表示管理
    void Disp( eState a_state )
    {
        // AdMob and Melletia each show their own banner and hide the other. iAd hides both, and
        // None changes nothing.
        if( a_state == eState.iAd )
        {
			m_BannerView.Hide();

			m_MelletiaAd.Hide();
        }

        if( a_state == eState.AdMob )
        {
			m_BannerView.Show();

			m_MelletiaAd.Hide();
        }
        
        
		if (a_state == eState.Melletia ) {
        
			m_BannerView.Hide();
        
			m_MelletiaAd.Show();
		}
    }
	
    //! AdMob生成済みフラグを戻す
    void DeleteAdMob_IOS()
    {
		if( !m_admob_create ){
			// まだ作られていない.
			return;
		}

		m_admob_create = false;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////////
    // パブリック
    ///////////////////////////////////////////////////////////////////////////////////////////////////

    //! バナーが押されて広告に移動しているか?
	public static bool IsBannerClick()
	{
		// Update also calls this static, so the countdown reads the click state through the
		// singleton, and before its Awake the result is false.
		if( s_Instance == null )  return false;
		if (s_Instance.m_MelletiaAd != null) {
			// Returns false when there is no instance or no MelletiaAd. BannerJump likewise does
			// nothing then.
			return s_Instance.m_MelletiaAd.IsBannerClick ();
		}
		return false;
	}
	
    //! バナーの押下状態を設定する
	public static void BannerJump(bool a_jump)
	{
		if( s_Instance == null )  return;
		if (s_Instance.m_MelletiaAd != null) {
			s_Instance.m_MelletiaAd.BannerJump(a_jump);
		}
	}
	
    //! 表示隠蔽を制御
    private void setVisible( bool a_sw ) {
    	m_visible = a_sw;
    	// Hiding only hides the banners; showing again resets the state to None, so the next
    	// Update restarts from the first ad rather than resuming the old one, and NextAd's Disp
    	// shows the matching banner.
    	if( !a_sw ){
			// 非表示
			m_BannerView.Hide();
			m_MelletiaAd.Hide();
    	}else{
			// 再開
			m_State = eState.None;
		}
    }
    
    //! プロパティ実装
    public static void SetVisible( bool a_sw )
    {
		// Calls made before the singleton's Awake are dropped, and IsVisible then reports false
		// even though m_visible starts true.
		if( null == s_Instance )  return;
        s_Instance.setVisible( a_sw );
    }

	//! プロパティ実装
	public static bool IsVisible()
	{
		if( null == s_Instance )  return false;
		return s_Instance.m_visible;
	}
}
