/*
 * Shows the result screen after a monster is combined or obtained. It builds a view from a prefab,
 * plays either a level-up or a level-max animation, fills in level, attack and coin text, and adds
 * a thumbnail. Init records the current touch focus and then calls Open. A tap under the
 * MONSTERGETBOX focus plays the matching close animation, after which any coin reward is credited,
 * the close callback runs, the old focus is restored and the object destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;	//UIを扱うときに必要！

//合成コントローラー
public class MonsterCompositionController : MonoBehaviour
{
	public GameObject prefView;
	public GameObject prefThumbnail;

	MonsterCompositionView m_View;			//合成演出用ビュー
	MonsterData m_Monster;					//対象のモンスター
	MonsterThumbnailController m_Thumbnail;//サムネイル

	//レベル
	bool m_LvFlag;
	//終了フラグ
	bool m_CloseFlag;
	//閉じるアニメーション名
	string m_CloseAnimText;
	//コイン
	bool m_CoinUpFlag;
	int m_Coin;
	TouchManager.Focus oldTouchFocus;

	System.Action closeAction;

	/**
	 * モンスター情報から取得する場合
	 * ガチャでの取得演出に使われる
	 */ 
	public void Init(MonsterData monster)
	{
		// This overload keeps the current focus and sets no close callback, so Update only closes
		// if the focus is already MONSTERGETBOX or no TouchManager exists.
		oldTouchFocus = TouchManager.GetFocus ();
		m_Monster = monster;
		Open (false);
	}
	/**
	 * モンスターのIDで取得する場合
	 * モンスター合成画面から使われる
	 */ 
	public void Init(int monsterID, bool levelmax, System.Action close = null)
	{
		oldTouchFocus = TouchManager.GetFocus ();
        // Focus moves to MONSTERGETBOX so taps reach only this screen until Update restores
        // oldTouchFocus.
        TouchManager.ChangeFocus(TouchManager.Focus.MONSTERGETBOX);
		m_Monster = MonsterTbl.Instance.GetData(monsterID);
		closeAction = close;
		Open (levelmax);
	}

	/**
	 * levelmax : trueならレベルMaxの時の演出
	 */ 
	public void Open(bool levelmax)
	{
		// Returns before any view or thumbnail exists.
		if (m_Monster == null) {
			return;
		}

		//モンスター情報からビューを作成
		m_View = Instantiate(prefView).GetComponent<MonsterCompositionView>();
		// Passing false keeps the prefab's local layout under this object.
		m_View.transform.SetParent(transform, false);
		m_View.gameObject.SetActive(true);
		m_View.monsterNameText.text = m_Monster.Name;
		//フラグ
		m_CloseFlag = false;
		m_CoinUpFlag = false;
		MonsterStatus.SInfo status;
		status = MonsterStatus.GetMonsterInfo(new CryptInt(m_Monster.ID));

		//Lvが最大ではない時
		if(levelmax == false)
		{
			// Lv
			SetLvVisible(true);
			// Placeholder values, replaced by LevelUP when the monster has a status entry
			// (MonsterID above 0).
			SetLevel(0, m_Monster.MaxLV);

			// 攻撃力の表示
			SetAtk(1);
			SetAtkUp(1);

			//レベルアップ開始
			LevelUP();
		} 
		else// レベルが最大の時
		{
			LevelMax();
		}

		//サムネイル
		m_Thumbnail = Util.InstantiateChild(m_View.thumnailRoot.transform, prefThumbnail).GetComponent<MonsterThumbnailController>();
		m_Thumbnail.transform.localPosition = new Vector3(0, 0, 0);
		m_Thumbnail.Init(m_Monster);
	}

	/**
	 * 閉じる際にまずはアニメーションの処理
	 */ 
	public void Close(System.Action onAnimation = null)
	{
		// m_CloseAnimText is set by LevelUP or LevelMax, so Open must have run first.
		StartCoroutine( Util.PlayAnimationAndWaitEnd(m_View.animator, this.m_CloseAnimText, () =>{
			if( onAnimation != null){
				onAnimation.Invoke();
			}
		}));
	}

    void Update(){
		if (TouchManager.ButtonDown(TouchManager.Focus.MONSTERGETBOX) && !m_CloseFlag) {
			// Set first, so taps during the close animation do not start a second close.
			m_CloseFlag = true;
			Close (() => {
				if (m_CoinUpFlag) {
                    // Coins are added only in the level-max case, and only after the animation
                    // ends.
                    MedalMng.CoinCount(m_Coin);
				}
				//処理終わったよ
				if( closeAction != null){
					closeAction();
				}
				TouchManager.ChangeFocus(oldTouchFocus);
				Object.Destroy (gameObject);
			});
        } 
    }

	void LevelUP() {
		MonsterStatus.SInfo status;
		status = MonsterStatus.GetMonsterInfo(new CryptInt(m_Monster.ID));

		//レベルアップ開始
        m_View.animator.SetTrigger("up");
		m_CloseAnimText = m_View.closeMixAnimatorName;
		m_View.gameObject.SetActive(true);

		// レベルの表示を現在のレベルの一つ前にしてレベルアップに見せる
		if (status.MonsterID.val > 0) {
			MonsterBaseState	basestatus;
			int		createatk;
			int		beforeatk;
			int		LVbefore;
			int		LVafter;
            LVafter = status.Level.val;
			basestatus = MonsterTbl.Instance.GetBaseStateData(m_Monster.ID, LVafter);
			createatk = (int)basestatus.AtkBase;
			LVbefore = status.Level.val - 1;
			LVafter  = status.Level.val;
			SetLevel(LVbefore,LVafter);
			basestatus          = MonsterTbl.Instance.GetBaseStateData(m_Monster.ID,LVbefore);
			beforeatk           = (int)basestatus.AtkBase;
            SetAtk(createatk);
			SetAtkUp(createatk - beforeatk);
		}
	}

	void LevelMax(){
		MonsterStatus.SInfo status;
		status = MonsterStatus.GetMonsterInfo(new CryptInt(m_Monster.ID));
		//演出再生
		m_View.animator.SetTrigger("max");
		//終了アニメーション
		m_CloseAnimText = m_View.closeLvMaxAnimatorName;
		//コインもらえる
        m_Coin = GetCoin(status.Data.Rarity);

		//表示更新
		if (m_View == null) {
			return;
		}
		if (status.MonsterID.val > 0) {
			//攻撃力
			SetAtk(status.Atk.val);
			m_View.monsterNameText.text = m_Monster.Name;
			m_View.lvMaxText.text = string.Empty;
			// The attack text field ends up showing the coin reward, e.g. +400 for rarity 3.
			m_View.atkText.text = "+" + m_Coin.ToString();

			//レベルMAXの演出終了後に加算演出
			m_CoinUpFlag = true;

            //最大まで育ててもコインアップの表示をしないように
			m_View.transform.Find("null/text/icon_coin/Text_00").gameObject.SetActive(false);
		}
	}

    //数字の更新
    void SetLevel(int before_level, int after_level) {
		if (m_View != null) {
            m_View.beforeText.text = before_level.ToString();
            m_View.afterText.text = after_level.ToString();
		}
    }

	//攻撃力の更新
	void SetAtk(int atk) {
		if (m_View != null) {
			m_View.atkText.text = atk.ToString();
		}
	}
	//上昇値の更新
	void SetAtkUp(int atkup) {
		if (m_View != null) {
			m_View.atkUpText.text = atkup.ToString();
		}
	}

	//レベルアップ画像の表示及び非表示
	void SetLvVisible(bool visible) {
		if (m_View != null) {
			m_View.levelUpImage.gameObject.SetActive(visible);
			// The two images are kept opposite: level-up shown means level-max hidden.
			m_View.levelMaxImage.gameObject.SetActive(!visible);
			//こっちは現在表示してる状態を制御してる
			m_LvFlag  = visible;
		}
	}
	
    //コイン算出
    int GetCoin(int rare)
    {
        int coin = 100;
        coin += (coin * rare);
        return coin;
    }
}
