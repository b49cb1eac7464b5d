/*
 * Builds and drives the Unity UI for an event ranking. There are three windows: a ranking window
 * with a scrolling list of players and a reward panel, an entry window that lists reward tiers,
 * and a result window showing the player's rank and reward. Every window reads its data from the
 * static RankingManager and its strings from TextManager, and each Open method instantiates a
 * prefab under this object. CreateRankingList fills m_ScrollRect and m_ScrollItemList, which
 * Update then uses every frame to recycle rows by scroll position. Update also ticks down
 * whichever Text_time an Open method captured last.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// ランキング周りのUI更新用スクリプト.
/// </summary>
public class RankingUI : MonoBehaviour {
	//===============
	//  定数定義
	//===============
	/// <summary> ランキングリスト1個分の高さ </summary>
	private const float RANKING_LIST_HEIGHT = 100.0f;

	///==============
	///  後付UI定義
	///==============
	/// <summary> ランキングウィンドウ </summary>
	[SerializeField]
	private GameObject m_PrefRankingWindow = null;

	/// <summary> ランキングリストUI </summary>
	[SerializeField]
	private GameObject m_PrefRankingList = null;

	/// <summary> エントリーランキングのウィンドウ </summary>
	[SerializeField]
	private GameObject m_PrefEntryRankingWindow = null;

	/// <summary> ランキング報酬のリスト </summary>
	[SerializeField]
	private GameObject m_PrefRankingRewardList = null;

	/// <summary> ランキング報酬アイコン </summary>
	[SerializeField]
	private Sprite[] m_RewardIconBuf = null;

	/// <summary> ランキング報酬のモンスターレアリティアイコン </summary>
	[SerializeField]
	private Sprite[] m_RarityIconBuf = null;

	/// <summary> 報酬ウィンドウ </summary>
	[SerializeField]
	private GameObject m_PrefRankingResultWindow = null;

	/// <summary> ランキングウィンドウのオブジェクト </summary>
	private GameObject m_RankingWindow = null;

	/// <summary> エントリーランキングのウィンドウ </summary>
	private GameObject m_EntryRankingWindow = null;

	/// <summary> リザルトウィンドウのオブジェクト </summary>
	private GameObject m_RankingResultWindow = null;

	/// <summary> ランキング報酬リストのウィンドウ </summary>
	private GameObject m_RankingRewardListWindow = null;

	/// <summary> テキストのカラーコード </summary>
	private readonly Color[] m_TextColorTable = new Color[] {
		Color.HSVToRGB(0.361111f, 0.666667f, 0.941176f),		//0 緑色
		Color.HSVToRGB(0.000000f, 0.666667f, 0.941176f),		//1 赤色
	};

	/// <summary> 自分のランキング情報の色 </summary>
	private readonly Color m_MyRankingColor = Color.HSVToRGB(0.513889f, 0.705882f, 0.901961f);

	/// <summary> 残りの分と時間と、秒を表示するテキスト </summary>
	private Text m_RemainingTimeText = null;  //Text_time

	/// <summary> スクロール可能なリストUI </summary>
	private List<GameObject> m_ScrollItemList = null;

	/// <summary> スクロールしているリストUI </summary>
	private ScrollRect m_ScrollRect = null;


	/// <summary>
	/// 毎フレームの更新
	/// </summary>
	private void Update() {
		//残り時間を更新
		if (m_RemainingTimeText != null) {
			// The local clock is measured against RankingManager.eventEndTime, so the span turns
			// negative once the event has ended.
			System.TimeSpan remainingTime = RankingManager.eventEndTime - System.DateTime.Now;
			int day = System.Math.Max(remainingTime.Days, 0);

			// Days are folded into hours, so 1 day 3 h 20 m 5 s shows as 27, 20, 5. A negative
			// span has no positive parts, so every clamp gives 0 and the display stops at 0, 0, 0.
			int remainingHour = day * 24 + System.Math.Max(remainingTime.Hours, 0);
			int remainingMinute = System.Math.Max(remainingTime.Minutes, 0);
			int remainingSecond = System.Math.Max(remainingTime.Seconds, 0);

			// The localized template receives hours, minutes and seconds as format arguments 0, 1
			// and 2.
			string remainingTimeString = TextManager.GetText(TextTag.EventRemainingTime);
			remainingTimeString = string.Format(remainingTimeString, remainingHour, remainingMinute, remainingSecond);
			m_RemainingTimeText.text = remainingTimeString;

			//残り時間ないので、開催期間終了表示（"event"はランキングウィンドウにだけある）
			if (remainingTime.TotalSeconds < 0 && m_RankingWindow != null) {
				// This runs every frame after the end, replacing the green in-session text that
				// OpenRankingWindow set.
				Text eventText = Util.Find(m_RankingWindow.transform, "event").GetComponentInChildren<Text>();
				eventText.text = TextManager.GetText(TextTag.EventFinish);
				eventText.color = m_TextColorTable[1];  //赤色に
			}
		}

		// Row recycling runs every frame, whether or not the timer exists, and returns at once
		// while no ScrollRect is set.
		UpdateRankingList();
	}

	/// <summary> 
	/// リストを縦方向にスクロール時に、ランキング情報の更新
	/// </summary>
	private void UpdateRankingList() {
		if (m_ScrollRect == null) {
			return;
		}

		// This is the content object's full size as a Vector2. Only its y, the height set in
		// CreateRankingList, is used below.
		var listYsize = ((RectTransform)m_ScrollRect.transform.Find("list")).sizeDelta;
		var listPos = m_ScrollRect.transform.Find("list").localPosition;

		// The first index to show is the content offset in rows, minus one row of lead. With
		// listPos.y = 350 it is floor(3.5) - 1 = 2.
		int itemCount = Mathf.FloorToInt(System.Math.Abs(listPos.y / RANKING_LIST_HEIGHT)) - 1;
		// Scrolling above the top, or a result under zero, starts at index 0. Past the end, the
		// start is pinned so the pooled rows end on the last entry. With 30 entries and 10 rows,
		// the start becomes 20 and the rows show indices 20 to 29.
		if (listPos.y < 0 || itemCount < 0) {  
			itemCount = 0;
		} else if (listPos.y > listYsize.y || itemCount + m_ScrollItemList.Count >= RankingManager.rankingInfoList.Count) {
			//listPos.yが大きい場合やitemCountCntの引いた数がランキングリスト以上になる場合最後に数を設定する
			itemCount = RankingManager.rankingInfoList.Count - m_ScrollItemList.Count;
		}

		//情報を設定
		if (RankingManager.rankingInfoList.Count > 0) {
			// Each pooled row is rebound to the next consecutive index and moved there. Index 2
			// goes to y = -100 * 2 - 50 = -250.
			foreach (GameObject list in m_ScrollItemList) {
				SetRankingInfo(list.transform, itemCount);

				float listPosY = -RANKING_LIST_HEIGHT * itemCount - (RANKING_LIST_HEIGHT / 2);
				list.transform.localPosition = new Vector3(0.0f, listPosY, 0.0f);
				itemCount++;
			}
		}
	}

	/// <summary> 
	/// ランキング情報を更新
	/// </summary>
	/// <param name="list"> 更新するランキングリスト </param>
	/// <param name="itemCount"> ランキングリストのインデックス </param>
	private void SetRankingInfo(Transform list, int itemCount) {
		// itemCount must be a valid index into rankingInfoList, or the indexer throws
		// ArgumentOutOfRangeException.
		List<RankingInfo> rankingInfoList = RankingManager.rankingInfoList;

		// The row is renamed by its 1-based index, so index 0 becomes "Rank1".
		string name = "Rank" + (itemCount + 1);
		list.name = name;

		//名前を入力
		Text nameText = Util.Find(list, "Text_name").GetComponent<Text>();
		// Only the userID is stored per entry; the shown name comes from
		// RankingManager.GetUserName.
		nameText.text = RankingManager.GetUserName(rankingInfoList[itemCount].userID);

		//順位を入力
		Text rankText = Util.Find(list, "Text_number").GetComponent<Text>();
		rankText.text = rankingInfoList[itemCount].ranking.ToString();
		if (rankingInfoList[itemCount].userID == RankingManager.userID) {
			rankText.color = m_MyRankingColor;
		}

		//得点を入力
		Text scoreText = Util.Find(list, "Text_score").GetComponent<Text>();
		scoreText.text = rankingInfoList[itemCount].point.ToString();

		//自分の情報テキストの色が変わる
		if (rankingInfoList[itemCount].userID == RankingManager.userID) {
			nameText.color = m_MyRankingColor;
			rankText.color = m_MyRankingColor;
		} else {
			nameText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			rankText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}

		// The thumbnail is hidden on every bind, including rebinds from UpdateRankingList.
		list.Find("thumb").gameObject.SetActive(false);
	}

	/// <summary> 
	/// ランキングリスト作成
	/// </summary>
	private void CreateRankingList() {
		//ランキングリストのサイズを入力
		RectTransform rankingList = Util.Find(m_RankingWindow.transform, "list").GetComponent<RectTransform>();
		// The fitter is set to Unconstrained so the sizeDelta assigned below is not overwritten by
		// the layout.
		rankingList.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.Unconstrained;
		// Setting m_ScrollRect is what switches on the per-frame work in UpdateRankingList.
		m_ScrollRect = Util.Find(m_RankingWindow.transform, "mask").GetComponent<ScrollRect>();
		// A window opened again keeps its object; the rows of the last opening go first.
		if (m_ScrollItemList != null) {
			foreach (GameObject item in m_ScrollItemList) {
				Destroy(item);
			}
		}
		m_ScrollItemList = new List<GameObject>();

		//ランキングリストのサイズを決定
		List<RankingInfo> rankingInfo = RankingManager.rankingInfoList;
		// The height is 100 per entry minus 500, so 30 entries give 2500. Fewer than 5 entries
		// give a negative height.
		float rankingListYsize = (RANKING_LIST_HEIGHT * rankingInfo.Count) - 500.0f;
		rankingList.sizeDelta = new Vector2(rankingList.sizeDelta.x, rankingListYsize);

		//ランキング順位を決定
		int fromRanking = rankingInfo.FindIndex(x => x.userID == RankingManager.userID);
		// The window spans up to 10 rows from the player's index and is moved back when it runs
		// past the end. With 30 entries and the player at 25, it goes from 20 to 30. With 30
		// entries and no player, it goes from -1 to 9, then from 0 to 9.
		int toRanking = fromRanking + 10;
		if (toRanking >= rankingInfo.Count) {
			int subRanking = toRanking - rankingInfo.Count;
			fromRanking -= subRanking;
			toRanking = rankingInfo.Count;
		}
		// This covers an absent player and a list shorter than the window.
		if (fromRanking < 0) {
			fromRanking = 0;
		}

		//ランキングリストを生成
		for (int i = fromRanking; i < toRanking; i++) {
			// worldPositionStays is false, so the row keeps the prefab's local layout under the
			// list.
			Transform rankingListTrans = Instantiate(m_PrefRankingList).transform;
			rankingListTrans.SetParent(rankingList, false);

			//情報を設定
			SetRankingInfo(rankingListTrans, i);

			//順位に合わせて、リストの位置を決める
			Vector3 rankingListPos = rankingListTrans.localPosition;
			// Row i sits at y = -100 * i, so index 3 sits at -300.
			rankingListPos.y = -RANKING_LIST_HEIGHT * i;
			rankingListTrans.transform.localPosition = rankingListPos;

			//自分のランキングが、中央表示にくるように
			if (rankingInfo[i].userID == RankingManager.userID) {
				// The content is shifted by the negated row position. A player row at y -300 moves
				// the list to y +300, bringing that row to the content's origin.
				rankingList.localPosition = -rankingListTrans.transform.localPosition;
			}

			// These rows form the fixed pool that UpdateRankingList rebinds while scrolling.
			m_ScrollItemList.Add(rankingListTrans.gameObject);
		}
	}

	/// <summary> 
	/// 報酬テキストを入力
	/// </summary>
	/// <param name="rewardCoinList"> 報酬コインリスト </param>
	/// <param name="monsterMastList"> 報酬モンスターマスタリスト </param>
	/// <param name="list"> 報酬が表示されているオブジェクト</param>
	private void SetRewardText(List<EventRewardCoinMast> rewardCoinList, List<EventRewardMonsterMast> monsterMastList, Transform list) {
		// A non-null but empty coin list still writes a coin line with total 0. When the coin list
		// is null, the text starts with the newline of the monster line.
		string text = string.Empty;

		if (rewardCoinList != null) {
			int rewardCoinNum = 0;
			for (int i = 0; i < rewardCoinList.Count; i++) {
				rewardCoinNum += rewardCoinList[i].coinNum;
			}
			// coinNum is summed across every coin record of the tier and shown as one total.
			text = string.Format(TextManager.GetText(TextTag.EventRewardCoinDiscription), rewardCoinNum);

		}

		// The monster line is added only for a non-empty list, after summing monsterNum.
		if (monsterMastList != null && monsterMastList.Count != 0) {
			int rewardMonsteNum = 0;
			for (int i = 0; i < monsterMastList.Count; i++) {
				rewardMonsteNum += monsterMastList[i].monsterNum;
			}
			text += "\n" + string.Format(TextManager.GetText(TextTag.EventRewardMonsterDiscription), rewardMonsteNum);

		}

		// Coin and monster lines share the single Text_00 label.
		Text reward = Util.Find(list, "Text_00").GetComponent<Text>();
		reward.text = text;
	}

	/// <summary> 
	/// ランキングの入力
	/// </summary>
	/// <param name="rewardMast"> 報酬のマスタ </param>
	/// <param name="rewardList"> 報酬のリストオブジェクト</param>
	private void SetRewardRank(EventRewardMast rewardMast, Transform rewardList) {
		Text rankText = Util.Find(rewardList, "Text_number").GetComponent<Text>();

		//ランキングが1つの場合と、2つの場合で表記が変わるため
		if (rewardMast.topRank == rewardMast.bottomRank) {
			rankText.text = rewardMast.topRank.ToString();
		} else {
			rankText.text = rewardMast.topRank + "～";

			//ランキングの終端が0の場合ランキング圏外のため表記しない
			if (rewardMast.bottomRank != 0) {
				rankText.text += rewardMast.bottomRank;
			}
			rankText.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		}		
	}

	/// <summary> 
	/// ランキング報酬のモンスターレアリティ設定
	/// </summary>
	/// <param name="rewardMonsterList"> 報酬のモンスター </param>
	/// <param name="list"> 報酬のリストオブジェクト</param>
	private void SetRewardRarityIcon(List<EventRewardMonsterMast> rewardMonsterList, Transform list) {
		// With no monster list, the icons already under "prize" are left as they are.
		if (rewardMonsterList == null) {
			return;
		}

		// The "00" icon is the template; further icons are cloned from it.
		GameObject rarityIconPlate = Util.Find(list, "prize").gameObject;
		GameObject rarityIcon = Util.Find(rarityIconPlate.transform, "00").gameObject;

		//レアリティアイコンの生成
		for (int i = 0; i < rewardMonsterList.Count; i++) {
			// Index 0 maps to the template "00", index 1 to "01", and so on.
			string name = "0" + i;
			Transform iconTrans = Util.Find(rarityIconPlate.transform, name);
			// A missing icon is cloned, and the plate is shifted 30 left for each new one. Three
			// monsters on a fresh row move it by -60; a reused row does not move again.
			if (iconTrans == null) {
				iconTrans = Instantiate(rarityIcon).transform;
				iconTrans.SetParent(rarityIconPlate.transform, false);
				rarityIconPlate.transform.localPosition += new Vector3(-30.0f, 0.0f, 0.0f);
				iconTrans.name = name;
			}

			//報酬モンスターにあわせてレアリティアイコン変更
			int rarityType = rewardMonsterList[i].rarity;
			// The rarity value indexes m_RarityIconBuf directly, so it must lie within the array.
			iconTrans.GetComponentInChildren<Image>().sprite = m_RarityIconBuf[rarityType];

			Text rewardMonsterNum = iconTrans.GetComponentInChildren<Text>();
			// Each icon's text is "×" followed by that monster's count.
			rewardMonsterNum.text = "×" + rewardMonsterList[i].monsterNum;
		}
	}

	///=======================================================================
	/// <summary> 
	/// ランキングの報酬リストを作成
	/// </summary>
	/// <param name="parent"> 親オブジェクト </param>
	///=======================================================================
	private void CreateRankingRewardList(Transform parent) {
		// Every existing child is hidden first, so rows from an earlier build stay hidden unless
		// this pass reactivates them.
		for (int i = 0; i < parent.childCount; i++) {
			parent.GetChild(i).gameObject.SetActive(false);
		}

		List<EventRewardMast> rewardList = RankingManager.allRewardMastList;
		if (rewardList == null) {
			return;
		}


		// Both maps are keyed by topRank, which pairs coin and monster data of the same tier. A
		// repeated topRank of the same item type makes Add throw ArgumentException.
		Dictionary<int, List<EventRewardCoinMast>> rewardCoins = new Dictionary<int, List<EventRewardCoinMast>>();
		Dictionary<int, List<EventRewardMonsterMast>> rewardMonsters = new Dictionary<int, List<EventRewardMonsterMast>>();

		//各コインとモンスターマスタリストを作製
		for (int i = 0; i < rewardList.Count; i++) {
			if (rewardList[i].itemType == RewardItemType.Coin) {
				// FindAll returns an empty list when nothing matches, so a coin tier without coin
				// records still gets a row with total 0.
				List<EventRewardCoinMast> coins = RankingManager.allRewardCoinList.FindAll(x => x.rewardID == rewardList[i].rewardItemID);

				if (coins != null) {
					rewardCoins.Add(rewardList[i].topRank, coins);
				}
			} else if (rewardList[i].itemType == RewardItemType.Monster) {
				List<EventRewardMonsterMast> monsters = RankingManager.allRewardMonsterList.FindAll(x => x.rewardID == rewardList[i].rewardItemID);

				if (monsters != null) {
					rewardMonsters.Add(rewardList[i].topRank, monsters);
				}
			}
		}
		// This counts rows built so far, not a rank value.
		int ranking = 0;

		//リストを作成
		foreach (KeyValuePair<int, List<EventRewardCoinMast>> coin in rewardCoins) {
			string name = "Reward" + (ranking + 1);
			// Rows are reused by name, such as "Reward1" and "Reward2", across calls.
			Transform rewardItem = Util.Find(parent, name);

			//生成
			if (rewardItem == null) {
				rewardItem = Instantiate(m_PrefRankingRewardList).transform;
				rewardItem.SetParent(parent, false);
				rewardItem.name = name;
			}

			Vector3 rewardListPos = rewardItem.localPosition;
			// Row i is placed at y = -100 * i.
			rewardListPos.y = -RANKING_LIST_HEIGHT * ranking;
			rewardItem.localPosition = rewardListPos;

			List<EventRewardCoinMast> rewardCoinMastList = coin.Value;
			List<EventRewardMonsterMast> rewardMonsterMastList = null;
			
			if (rewardMonsters.ContainsKey(coin.Key)) {
				rewardMonsterMastList = rewardMonsters[coin.Key];
			}
			// Find returns the first master entry with this topRank; it supplies the rank label.
			EventRewardMast rewardMast = RankingManager.allRewardMastList.Find(x => x.topRank == coin.Key);

			//報酬コインとモンスターのアイコンを設定
			Transform icon = Util.Find(rewardItem, "icon");
			Image iconImage = icon.GetComponentInChildren<Image>();
			// m_RewardIconBuf is indexed by the RewardItemType value.
			iconImage.sprite = m_RewardIconBuf[(int)RewardItemType.Coin];
			if (rewardMonsterMastList != null) {
				// The second icon is created once under "icon" and reused on later builds of the
				// same row.
				string iconName = "icon2";
				Transform icon2Trans = Util.Find(icon, iconName);
				if (icon2Trans == null) {
					//データの生成
					iconImage = Instantiate(iconImage.gameObject).GetComponent<Image>();
					iconImage.name = iconName;
				} else {
					iconImage = icon2Trans.GetComponent<Image>();
				}
				iconImage.transform.SetParent(icon, false);
				iconImage.sprite = m_RewardIconBuf[(int)RewardItemType.Monster];
			}

			// The rank label, reward text and rarity icons are written, in that order, before the
			// row is shown.
			SetRewardRank(rewardMast, rewardItem);
			SetRewardText(rewardCoinMastList, rewardMonsterMastList, rewardItem);
			SetRewardRarityIcon(rewardMonsterMastList, rewardItem);

			rewardItem.gameObject.SetActive(true);
			ranking++;
		}
	}

	/// <summary> 
	/// リザルト画面のモンスターのレアリティアイコン作成
	/// </summary>
	private void SetRankingResultRarityIcon() {
		// The result window is laid out from RankingManager.rewardMonster and rewardCoin.
		Transform reward = Util.Find(m_RankingResultWindow.transform, "uig_ranking_reward");
		Transform prize = Util.Find(reward, "prize");

		// The first monster fills the "00" template. Each further one clones the previous plate
		// and shifts "prize" 15 left, so three monsters give two clones and -30.
		GameObject rarityIconPlate = null;
		List<EventRewardMonsterMast> rewardMonsters = RankingManager.rewardMonster;
		for (int i = 0; i < rewardMonsters.Count; i++) {
			//モンスターの数にあわせて生成
			if (rarityIconPlate == null) {
				rarityIconPlate = Util.Find(prize.transform, "00").gameObject;
			} else {
				rarityIconPlate = Instantiate(rarityIconPlate);
				rarityIconPlate.transform.SetParent(prize.transform, false);
				prize.transform.localPosition += new Vector3(-15.0f, 0.0f, 0.0f);
			}

			//レアリティのアイコン入れ
			int rarityType = rewardMonsters[i].rarity;
			rarityIconPlate.GetComponentInChildren<Image>().sprite = m_RarityIconBuf[rarityType];
			Text monsterNum = rarityIconPlate.GetComponentInChildren<Text>();
			monsterNum.text = "×" + rewardMonsters[i].monsterNum;
		}

		//報酬コインとモンスターのアイコン入れ
		Transform rewardIcon = Util.Find(reward, "icon");
		Transform image = rewardIcon.FindChild("image");
		// The existing "image" takes the coin sprite. With both kinds of reward, it is cloned for
		// the monster sprite; with monsters only, that single image shows the monster sprite.
		bool isCoin = RankingManager.rewardCoin != null &&  RankingManager.rewardCoin.Count > 0;
		if (isCoin) {
			image.GetComponent<Image>().sprite = m_RewardIconBuf[(int)RewardItemType.Coin];
		}
		
		bool isMonster = RankingManager.rewardMonster != null && RankingManager.rewardMonster.Count > 0;
		if (isMonster) {
			if (isCoin) {
				image = Instantiate(image.gameObject).transform;
				image.transform.SetParent(rewardIcon, false);
			}
			image.GetComponent<Image>().sprite = m_RewardIconBuf[(int)RewardItemType.Monster];
		}
	}

	/// <summary> 
	/// リザルト画面のランキング情報を入力
	/// </summary>
	private void SetRankingResultText() {
		RankingInfo rankingInfo = RankingManager.myRankingInfo;
		// Without the player's info the texts are left as the prefab has them.
		if (rankingInfo == null) {
			Debug.Log("instance null");
			return;
		}

		//メイン画面ランキング情報入力
		Text mainRanking = Util.Find(m_RankingResultWindow.transform, "Text_number").GetComponent<Text>();
		mainRanking.text = rankingInfo.ranking.ToString();

		Text mainDiscription = Util.Find(m_RankingResultWindow.transform, "null").FindChild("Text_01").GetComponent<Text>();
		// The format receives the number of ranked entries first and the player's rank second.
		mainDiscription.text = string.Format(TextManager.GetText(TextTag.ResultRanking), RankingManager.rankingInfoList.Count, rankingInfo.ranking);

		//報酬ウィンドウのランキング情報入力
		Transform reward = Util.Find(m_RankingResultWindow.transform, "uig_ranking_reward");
		Text rewardRanking = Util.Find(reward, "Text_number").GetComponent<Text>();
		rewardRanking.text = rankingInfo.ranking.ToString();

		List<EventRewardCoinMast> rewardCoinMast = RankingManager.rewardCoin;
		// Unlike SetRewardText, the coin line and the monster line are both always written here,
		// even when a total is 0.
		int rewardCoinNum = 0;
		for (int i = 0; i < rewardCoinMast.Count; i++) {
			rewardCoinNum += rewardCoinMast[i].coinNum;
		}
		Text rewardText = Util.Find(reward, "Text_00").GetComponent<Text>();
		rewardText.text = string.Format(TextManager.GetText(TextTag.EventRewardCoinDiscription), rewardCoinNum);

		List<EventRewardMonsterMast> rewardMonsterMast = RankingManager.rewardMonster;
		int rewardMonsterNum = 0;
		for (int i = 0; i < rewardMonsterMast.Count; i++) {
			rewardMonsterNum += rewardMonsterMast[i].monsterNum;
		}
		rewardText.text += "\n" + string.Format(TextManager.GetText(TextTag.EventRewardMonsterDiscription), rewardMonsterNum);

		//その他テキスト入力
		Text resultText = Util.Find(m_RankingResultWindow.transform, "result").GetComponentInChildren<Text>();
		resultText.text = TextManager.GetText(TextTag.Result);

		Text mainDiscriptionTop = Util.Find(m_RankingResultWindow.transform, "null").FindChild("Text_00").GetComponent<Text>();
		mainDiscriptionTop.text = TextManager.GetText(TextTag.ChallengeRanking);

		Text rankingReward = Util.Find(m_RankingResultWindow.transform, "null").FindChild("Text_02").GetComponent<Text>();
		rankingReward.text = TextManager.GetText(TextTag.RankingReward);

		Text rankingRewardButtonText = Util.Find(m_RankingResultWindow.transform, "btn0").GetComponentInChildren<Text>();
		rankingRewardButtonText.text = TextManager.GetText(TextTag.GetReward);
	}

	/// <summary> 
	/// リザルトウィンドウ作成
	/// </summary>
	private void CreateRankingResultWindow(){
		// Every call instantiates a new window and replaces the stored reference.
		m_RankingResultWindow = Instantiate(m_PrefRankingResultWindow);
		m_RankingResultWindow.transform.SetParent(transform, false);
		m_RankingResultWindow.name = m_PrefRankingResultWindow.name;

		// The texts are filled before the icons.
		SetRankingResultText();
		SetRankingResultRarityIcon();
	}

	/// <summary> 
	/// ランキングウィンドウ
	/// </summary>
	public void OpenRankingWindow() {
		// The window is created once and then reused. It stays hidden while it is refilled.
		if (m_RankingWindow == null) {
			m_RankingWindow = Instantiate(m_PrefRankingWindow);
			m_RankingWindow.transform.SetParent(transform, false);
			m_RankingWindow.name = m_PrefRankingWindow.name;
			m_RankingRewardListWindow = Util.Find(m_RankingWindow.transform, "reward").gameObject;
		}
		m_RankingWindow.SetActive(false);

		//ランキングリストを作成
		CreateRankingList();

		//各テキストを入力
		Text inputText = Util.Find(m_RankingWindow.transform, "Text_my_ranking").GetComponent<Text>();
		// This reads myRankingInfo.ranking directly.
		inputText.text = string.Format(TextManager.GetText(TextTag.Ranking), RankingManager.myRankingInfo.ranking);

		inputText = Util.Find(m_RankingWindow.transform, "event").GetComponentInChildren<Text>();
		inputText.text = TextManager.GetText(TextTag.EventInSession);
		// The label stays green until Update switches it to the red finished text.
		inputText.color = m_TextColorTable[0];	//緑色

		Transform rule = Util.Find(m_RankingWindow.transform, "rule");
		inputText = Util.Find(rule, "Text_00").GetComponent<Text>();
		inputText.text = TextManager.GetText(TextTag.Rule);

		inputText = Util.Find(rule, "Text_01").GetComponent<Text>();
		inputText.text = TextManager.GetText(TextTag.EventTitle_001);

		inputText = Util.Find(rule, "Text_02").GetComponent<Text>();
		inputText.text = TextManager.GetText(TextTag.EventDescription_001);
		
		inputText = Util.Find(m_RankingWindow.transform, "btn_reward").GetComponentInChildren<Text>();
		inputText.text = TextManager.GetText(TextTag.Reward);

		inputText = Util.Find(m_RankingWindow.transform, "title").GetComponentInChildren<Text>();
		inputText.text = TextManager.GetText(TextTag.ChallengeRanking);

		//再度作成でデータが消えるのを防き、毎秒取得する用
		m_RemainingTimeText = Util.Find(m_RankingWindow.transform, "Text_time").GetComponent<Text>();

		// Shown again only after the list and all texts are filled.
		m_RankingWindow.SetActive(true);
	}

	/// <summary>
	/// ランキングウィンドウ
	/// </summary>
	public void CloseRankingWindow() {
		// The pooled rows are children of the window, so Destroy removes them too. Clearing
		// m_ScrollRect stops UpdateRankingList. This expects OpenRankingWindow to have run, since
		// that call is where m_ScrollItemList is first created.
		Destroy(m_RankingWindow);
		m_RankingWindow = null;
		m_RankingRewardListWindow = null;
		m_ScrollRect = null;
		m_ScrollItemList.Clear();
	}

	/// <summary>
	/// エントリーランキング画面
	/// </summary>
	public void OpenEntryRankingWindow() {
		// Each call makes a new instance and overwrites m_EntryRankingWindow.
		m_EntryRankingWindow = Instantiate(m_PrefEntryRankingWindow);
		m_EntryRankingWindow.transform.SetParent(transform, false);
		m_EntryRankingWindow.SetActive(false);
		m_EntryRankingWindow.name = m_PrefEntryRankingWindow.name;

		//ランキング報酬リストを作成
		Transform rankingRewardTrans = Util.Find(m_EntryRankingWindow.transform, "list");
		// The reward list is built while the window is still inactive.
		CreateRankingRewardList(rankingRewardTrans);

		m_EntryRankingWindow.SetActive(true);

		//再度作成でデータが消えるのを防き、毎秒取得する用
		m_RemainingTimeText = Util.Find(m_EntryRankingWindow.transform, "Text_time").GetComponent<Text>();
	
		// The rule texts match those of the ranking window.
		Transform rule = Util.Find(m_EntryRankingWindow.transform, "rule");
		Text inputText = Util.Find(rule, "Text_00").GetComponent<Text>();
		inputText.text = TextManager.GetText(TextTag.Rule);

		inputText = Util.Find(rule, "Text_01").GetComponent<Text>();
		inputText.text = TextManager.GetText(TextTag.EventTitle_001);

		inputText = Util.Find(rule, "Text_02").GetComponent<Text>();
		inputText.text = TextManager.GetText(TextTag.EventDescription_001);

		inputText = Util.Find(m_EntryRankingWindow.transform, "title").GetComponentInChildren<Text>();
		inputText.text = TextManager.GetText(TextTag.ChallengeBattle);

		// The two description labels sit under a child named "null".
		inputText = Util.Find(m_EntryRankingWindow.transform, "null").FindChild("Text_00").GetComponent<Text>();
		inputText.text = TextManager.GetText(TextTag.BattleInSession);

		inputText = Util.Find(m_EntryRankingWindow.transform, "null").FindChild("Text_01").GetComponent<Text>();
		inputText.text = TextManager.GetText(TextTag.RankingReward);

		inputText = Util.Find(m_EntryRankingWindow.transform, "btn0").GetComponentInChildren<Text>();
		inputText.text = TextManager.GetText(TextTag.ToRankingWindow);
	}

	/// <summary>
	/// エントリーランキング画面
	/// </summary>
	public void CloseEntryRankingWindow() {
		// Only the window object is destroyed; the field keeps its reference.
		if (m_EntryRankingWindow != null) {
			Destroy(m_EntryRankingWindow);
		}
	}

	/// <summary>
	/// リザルトウィンドウ
	/// </summary>
	public void OpenRankingResultWindow() {
		// It just forwards, so every open builds a fresh result window.
		CreateRankingResultWindow();
	}

	/// <summary>
	/// リザルトウィンドウ
	/// </summary>
	public void CloseRankingResultWindow() {
		if (m_RankingResultWindow != null) {
			Destroy(m_RankingResultWindow);
		}
	}
	/// <summary>
	/// ランキング報酬リストワンドウ開く
	/// </summary>
	public void OpenRankingRewardWindow() {
		// The reward panel exists only while the ranking window is open; after CloseRankingWindow
		// this does nothing.
		if (m_RankingRewardListWindow != null) {
			Transform scrollListTrans = Util.Find(m_RankingRewardListWindow.transform, "list");
			// The tier list is rebuilt on every open, reusing the rows from earlier builds.
			CreateRankingRewardList(scrollListTrans);
			m_RankingRewardListWindow.SetActive(true);
		}
	}

	/// <summary>
	/// ランキング報酬リストワンドウ閉じる
	/// </summary>
	public void CloseRankingRewardWindow() {
		if (m_RankingRewardListWindow != null) {
			// The panel is hidden but not destroyed, so its rows remain for the next open.
			m_RankingRewardListWindow.SetActive(false);
		}
	}
}
