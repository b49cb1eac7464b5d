/*
 * Builds and runs the gacha menu UI for the GachaMain found on the root given to Init. _Init
 * creates the view, sets prices and button handlers, waits for ranking data, then fills the event
 * bonus slots. A coin draw pays first and then calls GachaMain.CalcGacha and OneGacha. A
 * real-money draw is polled through purchaseSeq from Update. Both hide the menu until GachaMain's
 * result screen shows it again through UIView.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GachaMainController : MonoBehaviour {

	/// <summary>
	/// Also the number of "1".."3" child slots under "atk"; i = 0 fills slot "3" with the highest
	/// bonus.
	/// </summary>
	private const int BONUS_MONSTER_ICON_NUM = 3;	/// ボーナスモンスター数

	// 通常ガチャ UI
	public GameObject prefGachaView;
	public Transform GachaMainRoot;
	/// <summary>
	/// Set during Init itself, because _Init runs up to its first yield before Init returns.
	/// </summary>
	GachaMainView m_View;
	public GameObject prefTumnbail;		/// ボーナスモンスターのアイコンを表示する

	public Sprite [] rarityIconBuf;		/// ボーナスモンスターのレア度アイコン
	/// <summary>
	/// Cost per coin draw; the button is disabled whenever the balance is below it.
	/// </summary>
	private int m_GachaCoin = 1000;		/// ガチャ消費コイン

	public GameObject prefWebview;
	/// <summary>
	/// Update checks this to decide whether the back button closes the list page or leaves the
	/// scene.
	/// </summary>
	WebViewController m_WebView;

	public Sprite [] localizeSpriteBuf;
	enum LocalizeSprite
	{
		Gacha,
	}

	// 仮処理
	private int purchaseState;
	private int purchaseItem;

	void Update()
	{
		if( TouchManager.BackBtn(TouchManager.Focus.GACHA) )
		{
			if( m_WebView != null )
			{
				OnClose();
			}
			else
			{
				OnBack();
			}
			// Returning here skips purchaseSeq for this frame.
			return;
		}

		purchaseSeq();
	}
	public void UIView(bool active)
	{
		m_View.gameObject.SetActive(active);
	}

	public void Init( Transform root )
	{
		purchaseItem = 0;

		StartCoroutine( _Init(root) );
	}

	public void UpdateMain()
	{
		int coinNum = MedalMng.GetTotalMedalNum();
		// Only ever disables the button; it is never re-enabled here.
		if(coinNum < m_GachaCoin)
		{
			m_View.coinGachaBtn.GetComponent<Button>().interactable = false;
		}

		m_View.coinText.text = coinNum.ToString ();
	}


	void InitEventBonusUI()
	{

		Transform atkRoot = Util.Find(m_View.transform,"atk");
		// Hidden first so it stays hidden on any early return below: no bonuses, no entered event,
		// or a finished event.
		atkRoot.gameObject.SetActive(false);

		List<EventBonusMast> bonusList = RankingManager.eventBonusList;
		if(bonusList == null || bonusList.Count == 0)
		{
			return;
		}

		// Descending by pointBonusRate, so index 0 gets the gold tag.
		bonusList.Sort((x,y) => { return y.pointBonusRate - x.pointBonusRate; });
		if( RankingManager.entryEventID == -1
		 || RankingManager.isEntryEventFinished )
		{
			return;
		}

		atkRoot.gameObject.SetActive(true);

		TextTag[] tags = new TextTag[]
		{
			TextTag.GoldBonus,
			TextTag.SilverBonus,
			TextTag.BronzeBonus,
		};


		for(int i=0;i<BONUS_MONSTER_ICON_NUM;i++)
		{
			// Slots fill in reverse. With two bonuses, i = 0 fills "3", i = 1 fills "2", and i = 2
			// hides "1".
			Transform children = Util.Find(atkRoot, (BONUS_MONSTER_ICON_NUM-i).ToString());
			if(i >= bonusList.Count)
			{
				children.gameObject.SetActive(false);
			}
			else
			{
				EventBonusMast bonus = bonusList[i];
				MonsterThumbnailController thumb = Util.InstantiateChild(Util.Find(children,"thumb"), prefTumnbail).GetComponent<MonsterThumbnailController>();
												
				thumb.Init(bonusList[i].monsterID);

				Text bonusText = Util.Find(children,"Text_00").GetComponent<Text>();
				// The rate is stored in hundredths, e.g. 150 shows as 1.5.
				float pointRate = bonusList[i].pointBonusRate / 100.0f;
				bonusText.text = string.Format(TextManager.GetText(tags[i]),pointRate);

				var frame = Util.Find(thumb.transform, "frame").GetComponent<Button>();
				// Turns off the thumbnail's frame button, so the bonus icon does not respond to
				// taps.
				frame.enabled = false;

				var rarity = children.Find("rare/00");
				// Rarity of the bonus monster indexes rarityIconBuf, so the array needs one sprite
				// per rarity value.
				rarity.GetComponent<Image>().sprite = rarityIconBuf[MonsterTbl.Instance.GetData(bonus.monsterID).Rarity];

				// These texts are rewritten with the same values for each filled slot.
				Text pickupText = Util.Find(atkRoot, "Text_00").GetComponent<Text>();
				pickupText.text = string.Format(TextManager.GetText(TextTag.PickupInfo), 10);

				Text listText = Util.Find(m_View.transform, "btn_0").GetComponentInChildren<Text>();
				listText.text = TextManager.GetText(TextTag.SummonList);

				if(Application.systemLanguage != SystemLanguage.Japanese)
				{
				    Image title = m_View.transform.Find("gacha").GetComponent<Image>();
				    title.sprite = localizeSpriteBuf[(int)LocalizeSprite.Gacha];
				}
			}
		}
	}

	IEnumerator _Init( Transform root )
	{
		GachaMainRoot = root;

		
		m_View = Util.InstantiateChild(transform,prefGachaView).GetComponent<GachaMainView>();
		int coinNum = MedalMng.GetTotalMedalNum();
		// The coin button's label shows the draw cost, not the balance.
		m_View.coinGachaBtn.GetComponentInChildren<Text>().text = m_GachaCoin.ToString();

		if(coinNum < m_GachaCoin)
		{
			m_View.coinGachaBtn.GetComponent<Button>().interactable = false;
		}

		// The store price label is only set if the product list has loaded.
		if( PaymentManager.ProductListSuccess() )
		{
			SPaymentData spd = IapMng.GetItem("buddycoin.gacha");
			m_View.realMoneyGachaBtn.GetComponentInChildren<Text>().text = spd.price;
		}



		m_View.coinText.text = coinNum.ToString();
		Util.SetButtonClickListener(m_View.backBtn,OnBack);
		Util.SetButtonClickListener(m_View.coinPlusBtn,OnCoinPlus);
		Util.SetButtonClickListener(m_View.coinGachaBtn,OnCoinGacha);
		Util.SetButtonClickListener(m_View.realMoneyGachaBtn,OnRealMoneyGacha);
		Util.SetButtonClickListener(m_View.listBtn,OnList);
		Util.SetButtonClickListener(m_View.ruleBtn,OnRule);


		// Both handlers are wired, but the buttons are hidden, and OnRule and OnCoinPlus do
		// nothing.
		m_View.ruleBtn.gameObject.SetActive (false);
		m_View.coinPlusBtn.gameObject.SetActive (false);


		Text titleText = Util.Find(m_View.transform, "title").GetComponentInChildren<Text>();
		titleText.text = TextManager.GetText(TextTag.GachaTitle);
	
		if((Screen.width == 1125 && Screen.height == 2436) || (Screen.width == 375 && Screen.height == 812) ){
			transform.localScale = new Vector3(1,0.9f,1);
		}

		// Waits for any ranking request in progress, then fetches the bonus list only if it is
		// missing, so the UI is built on loaded data.
		if(RankingManager.isEventOpen)
		{
			while(RankingManager.isAccess)
			{
				yield return null;
			}

			if(RankingManager.eventBonusList == null)
			{
				RankingManager.GetEventBonusMast();

				while(RankingManager.isAccess)
				{
					yield return null;
				}
			}
		}

		InitEventBonusUI();
	}

	void OnBack()
	{
		// If the game scene is loaded underneath, control returns to it. Otherwise the "Test"
		// scene is loaded. Debug is re-enabled in either case, after GachaMain.Start turned it
		// off.
		if (SceneManager.GetSceneByName ("MainGame").isLoaded) 
		{
			GameUI.BackGame();
			SoundManager.PlayBGM("MainBGM", true);

			LoadingUIMgr.Instance ().CloseIndicator ();
		} 
		else 
		{
			SceneManager.LoadScene ("Test");
		}
		GameDebugMng.SetDebugActive( true );
	}

	void OnCoinPlus()
	{
		// 用途があるまでは未使用とする
	}
	/// <summary>
	/// Coins are deducted and saved before the draw, so the draw happens from an already-paid
	/// state.
	/// </summary>
	void OnCoinGacha()
	{
		MedalMng.CoinCount(-m_GachaCoin);
		LocalFileMng.Save();
		UpdateMain();
		GachaMain gach = GachaMainRoot.GetComponent<GachaMain>();

		// ガチャ抽選
		gach.CalcGacha();
		
		gach.OneGacha();
		
		m_View.gameObject.SetActive(false);

	}
	// 結果画面のもう一回：コインガチャボタンが押せる時だけ同じ処理
	public void RetryGacha()
	{
		// UpdateMain disables the button once the balance falls below the cost. In that case a
		// retry does nothing here, and GachaMain's retry handler only returns to the menu.
		if( m_View.coinGachaBtn.GetComponent<Button>().interactable )
		{
			OnCoinGacha();
		}
	}
	void OnRealMoneyGacha()
	{
		// Ignores presses while a purchase is still running.
		if( purchaseItem != 0 )
		{
			return;
		}

		purchaseState = 0;
		purchaseItem = 1;




		// The purchase itself starts on the next Update, in purchaseSeq.
		m_View.gameObject.SetActive(false);
	}
	void OnList()
	{
		string url ="https://gacha-list.example/";
		// The page is chosen by system language: Japanese gets index.html and all others get
		// index_e.html.
		if( Application.systemLanguage == SystemLanguage.Japanese )
		{
			url += "index.html";
		}
		else
		{
			url += "index_e.html";
		}
		

		m_WebView = Util.InstantiateChild(transform,prefWebview).GetComponent<WebViewController>();
		
		
		// Messages from the page are only logged. OnClose is also passed as the close callback.
		m_WebView.Open(url,(string name,Hashtable param)=>
		               {
			Debug.Log(name);
			foreach( string key in param.Keys )
			{
				Debug.Log(key + ":" + param[key]);
			}
		},OnClose);

		Button close = m_WebView.transform.Find("uig_web_window/btn0").GetComponent<Button>();
		Util.SetButtonClickListener(close,OnClose);
		SoundManager.PlaySE("BUTTON_MAIN");

		// Same two resolutions as in _Init, here stretched vertically with the close button moved.
		if((Screen.width == 1125 && Screen.height == 2436) || (Screen.width == 375 && Screen.height == 812) ){
		    m_WebView.transform.localScale = new Vector3(1,1.11f,1);
		    m_WebView.transform.Find("uig_web_window/btn0").transform.localPosition = new Vector3(0,-518,0);
		}
	}
	void OnRule()
	{
	}

	void OnClose()
	{
		// The null check lets OnClose be reached from the back button, the close button and the
		// web view callback without failing when nothing is open.
		if( m_WebView != null )
		{
			m_WebView.Close();
			SoundManager.PlaySE("BUTTON_MAIN");
			Destroy(m_WebView.gameObject);
		}
	}



	// 仮処理
	void purchaseSeq()
	{
		switch( purchaseState )
		{
		case 0:
			if( purchaseItem != 0 )
			{
				Debug.Log("buy gacha");
				// The purchase callback draws and records the result; the draw is then started in
				// state 1 only on success, otherwise the menu comes back.
				IapMng.Buy("buddycoin.gacha", purchaseSuccess);
				purchaseState++;
			}
			break;
		case 1:
			// Polled once per frame until the store reports an end.
			if( IapMng.IsBuyEnd() )
			{
				Debug.Log("buy end");
				// CalcGacha already ran in purchaseSuccess, so only OneGacha is needed to start
				// the summon.
				if( IapMng.IsBuySuccess() )
				{
					GachaMain gach = GachaMainRoot.GetComponent<GachaMain>();
					gach.OneGacha();
				}
				else
				{
					UIView(true);
				}
				// Resets both fields so the next real-money press is accepted.
				purchaseItem = 0;
				purchaseState = 0;
			}
			break;
		}
	}
	
	void purchaseSuccess()
	{
		// Draws and queues the monster, so the purchase record can carry the drawn monster's ID.
		GachaMain gach = GachaMainRoot.GetComponent<GachaMain>();
		gach.CalcGacha();
		List<MonsterData> datas = gach.GetResult();
		
		
		// datas[0] assumes CalcGacha produced at least one monster.
		Fdb.PurchaseGacha ( IapMng.GetItem("buddycoin.gacha"), datas[0].ID );



	}
}
