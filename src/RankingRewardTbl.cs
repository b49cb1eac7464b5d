/*
 * Holds three reward tables that are read once, when the lazily created singleton is first
 * requested, and works out which coin or monster rewards a ranking earns. Each lookup filters the
 * general reward table by item type and rank band. It then collects every entry of the coin or
 * monster table whose rewardID equals a kept row's rewardItemID. The three getters return the
 * loaded arrays themselves, not copies.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingRewardTbl
{
    private static RankingRewardTbl instance = null;

    private EventRewardMast[] rewardMastTbl;
    private EventRewardCoinMast[] rewardCoinTbl;
    private EventRewardMonsterMast[] rewardMonsterTbl;

    private RankingRewardTbl()
    {
        loadData();
    }

    public static RankingRewardTbl Instance
    {
        get
        {
            // The constructor calls loadData, so the tables are read on first access and the same
            // instance is reused afterwards.
            if (instance == null)
            {
                instance = new RankingRewardTbl();
            }
            return instance;
        }
    }

    private void loadData()
    {
        rewardMastTbl = Util.LoadFromEnctyptedJson<EventRewardMast[]>("Encrypted/EventRewardMast");
        rewardCoinTbl = Util.LoadFromEnctyptedJson<EventRewardCoinMast[]>("Encrypted/EventRewardCoin");
        rewardMonsterTbl = Util.LoadFromEnctyptedJson<EventRewardMonsterMast[]>("Encrypted/EventRewardMonster");
    }

    public EventRewardMast[] GetRewardMast()
    {
        return rewardMastTbl;
    }

    public EventRewardCoinMast[] GetRewardCoin()
    {
        return rewardCoinTbl;
    }

    public EventRewardMonsterMast[] GetRewardMonster()
    {
        return rewardMonsterTbl;
    }

    //ランキング報酬--------

    public List<EventRewardCoinMast> GetEventRewardCoin(int ranking)
    {
        List<EventRewardCoinMast> ret = new List<EventRewardCoinMast>();

        List<EventRewardMast> mast = new List<EventRewardMast>();
        for (int i = 0; i < rewardMastTbl.Length; i++)
        {
            if (rewardMastTbl[i].itemType != RewardItemType.Coin)
            {
                continue;
            }
            // A row is kept when topRank <= ranking and either bottomRank >= ranking or bottomRank
            // is 0, which leaves the band open-ended. For example, topRank 11 with bottomRank 0
            // matches ranking 11 and above, while topRank 1 with bottomRank 3 matches only 1 to 3.
            if (rewardMastTbl[i].topRank <= ranking)
            {
                if (rewardMastTbl[i].bottomRank >= ranking || rewardMastTbl[i].bottomRank == 0)
                {
                    mast.Add(rewardMastTbl[i]);
                }
            }
        }

        // Results follow the order of the kept rows. Several coin rows sharing one rewardID are
        // all added, and a kept row with no matching coin row adds nothing, so the list can be
        // empty.
        for (int i = 0; i < mast.Count; i++)
        {
            for (int j = 0; j < rewardCoinTbl.Length; j++)
            {
                if (rewardCoinTbl[j].rewardID == mast[i].rewardItemID)
                {
                    ret.Add(rewardCoinTbl[j]);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Uses the same band filter and join as GetEventRewardCoin, applied to Monster rows and the
    /// monster table.
    /// </summary>
    public List<EventRewardMonsterMast> GetEventRewardMonster(int ranking)
    {
        List<EventRewardMonsterMast> ret = new List<EventRewardMonsterMast>();

        List<EventRewardMast> mast = new List<EventRewardMast>();
        for (int i = 0; i < rewardMastTbl.Length; i++)
        {
            if (rewardMastTbl[i].itemType != RewardItemType.Monster)
            {
                continue;
            }
            if (rewardMastTbl[i].topRank <= ranking)
            {
                if (rewardMastTbl[i].bottomRank >= ranking || rewardMastTbl[i].bottomRank == 0)
                {
                    mast.Add(rewardMastTbl[i]);
                }
            }
        }

        for (int i = 0; i < mast.Count; i++)
        {
            for (int j = 0; j < rewardMonsterTbl.Length; j++)
            {
                if (rewardMonsterTbl[j].rewardID == mast[i].rewardItemID)
                {
                    ret.Add(rewardMonsterTbl[j]);
                }
            }
        }
        return ret;
    }
}
