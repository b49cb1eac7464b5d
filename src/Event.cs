/*
 * Serializable data records for ranking events: monster point bonus rates per event, reward rows
 * keyed by reward ID (coins, items tied to a rank range, monsters by rarity and count), event
 * start and end times as strings, and one user's group, points and rank.
 */
using System;
using UnityEngine;

[System.Serializable]
public class EventBonusMast
{
	public int eventID;
	public int monsterID;
	public int pointBonusRate;
}
[System.Serializable]
public class EventRewardCoinMast
{
	public int rewardID;
	public int coinNum;
	public int changeRate;
}
[System.Serializable]
public class EventRewardMast
{
	public int rewardID;
	public RewardItemType itemType;
	public int rewardItemID;
	public int topRank;
	public int bottomRank;
}
[System.Serializable]
public class EventRewardMonsterMast
{
	public int rewardID;
	public int rarity;
	public int monsterNum;
	
}
[System.Serializable]
public class RankingEventInfo
{
	public int eventID;
	public string startTime;
	public string endTime;
}
[System.Serializable]
public class RankingInfo
{
	public int userID;
	public int groupID;
	public int point;
	public int ranking;
}
