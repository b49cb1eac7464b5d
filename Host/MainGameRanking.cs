// Scene "MainGame", part: the ranking event. "RankingManager" (kept across scenes: entry, points,
// the server calls) and "RankingMain" (the event's states: entry at start, the ranking button on
// the HUD's canvas, the intro, standings and result windows, the reward). The windows are copies
// of RankingUI's prefabs; the scripts find their parts by name (Util.Find searches depth first, so
// the first object of a name in child order is the one found).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class MainGameRanking
	{
		public static void Build()
		{
			Manager();
			Canvas hud = GameObject.Find(MainGameHud.CanvasPath).GetComponent<Canvas>();
			Make.Root("RankingMain").Add<RankingMain>()
				.Set("m_PrefRankingUI", RankingUIPrefab())
				.Set("m_GameUICanvas", hud)
				.Set("m_PrefMonsterAcquisition", MainGameMonsters.AcquisitionPrefab())
				.Set("m_PrefMonsterComposition", MainGameMonsters.CompositionPrefab());
		}

		/// <summary>The RankingManager (a second copy destroys itself).</summary>
		public static void Manager() { if (!Make.Kept("RankingManager")) Make.Root("RankingManager").Add<RankingManager>(); }

		/// <summary>RankingUI with its window, row, reward-tier and result prefabs and its icons.</summary>
		public static GameObject RankingUIPrefab()
		{
			return Make.Prefab("RankingUI", p => p.Add<RankingUI>()
				.Set("m_PrefRankingWindow", RankingWindow())
				.Set("m_PrefRankingList", RankingRow())
				.Set("m_PrefEntryRankingWindow", EntryWindow())
				.Set("m_PrefRankingRewardList", RewardRow())
				.Set("m_PrefRankingResultWindow", ResultWindow())
				.Set("m_RewardIconBuf", new[] { Make.Sprite("reward_coin"), Make.Sprite("reward_monster") })
				.Set("m_RarityIconBuf", Make.Sprites("rarity", 5)));
		}

		/// <summary>The intro window: reward tiers ("list"), countdown, rules, close and "to ranking" (btn0).</summary>
		static GameObject EntryWindow()
		{
			return Make.Prefab("uig_ranking_group", p =>
			{
				p.At("title/Text").Text();
				p.At("null/Text_00").Text();
				p.At("null/Text_01").Text();
				p.At("Text_time").Text();
				Rule(p);
				p.At("mask/list");
				p.At("btn0").Button("");
				p.At("btn_close").Button();
			});
		}

		/// <summary>The standings: the rows' scroll list (mask/list), my rank, event state, countdown,
		/// rules, the reward-tier list ("reward", shown by btn_reward) and close.</summary>
		static GameObject RankingWindow()
		{
			return Make.Prefab("uig_ranking_window", p =>
			{
				p.At("title/Text").Text();
				p.At("mask").Add<ScrollRect>();
				p.At("mask/list").Add<ContentSizeFitter>();
				p.At("Text_my_ranking").Text();
				p.At("event/Text").Text();
				p.At("Text_time").Text();
				Rule(p);
				p.At("btn_reward").Button("");
				p.At("btn_close").Button();
				p.At("reward/mask/list");
				p.At("reward").SetActive(false);
			});
		}

		static void Rule(GameObject p)
		{
			p.At("rule/Text_00").Text();
			p.At("rule/Text_01").Text();
			p.At("rule/Text_02").Text();
		}

		/// <summary>A standings row.</summary>
		static GameObject RankingRow()
		{
			return Make.Prefab("RankingList", p =>
			{
				p.At("Text_number").Text();
				p.At("Text_name").Text();
				p.At("Text_score").Text();
				p.At("thumb").Image("thumb");
			});
		}

		/// <summary>A reward-tier row: ranks, reward text, the coin (and monster) icon, a rarity icon per monster row.</summary>
		static GameObject RewardRow()
		{
			return Make.Prefab("RewardList", p =>
			{
				p.At("Text_number").Text();
				p.At("Text_00").Text();
				p.At("icon/image").Image();
				p.At("prize/00").Image();
				p.At("prize/00/Text").Text();
			});
		}

		/// <summary>The result window: my rank, texts, the reward panel and the claim button (btn0).</summary>
		static GameObject ResultWindow()
		{
			return Make.Prefab("uig_ranking_ result", p =>
			{
				p.At("result/Text").Text();
				p.At("Text_number").Text();
				p.At("null/Text_00").Text();
				p.At("null/Text_01").Text();
				p.At("null/Text_02").Text();
				GameObject reward = p.At("uig_ranking_reward");
				reward.At("Text_number").Text();
				reward.At("Text_00").Text();
				reward.At("icon/image").Image();
				reward.At("prize/00").Image();
				reward.At("prize/00/Text").Text();
				p.At("btn0").Button("");
			});
		}
	}
}
