/*
 * Holds a user's ID, name, points and four point rates; UpdatePoint sets Point from one rate and
 * GetRankingInfo copies ID and Point into a new RankingInfo.
 */
using UnityEngine;

public class DummyUserInfo
{
    public int UserID;
    public string UserName;
    public int Point;
    public float IncrementPointOfTime1; // プレイ時間が短い人
    public float IncrementPointOfTime2; // プレイ時間が少ない人
    public float IncrementPointOfTime3; // プレイ時間が普通の人
    public float IncrementPointOfTime4; // プレイ時間が長い人

    public RankingInfo GetRankingInfo()
    {
        RankingInfo info = new RankingInfo();
        info.userID = UserID;
        info.point = Point;
        return info;
    }

    /// <summary>
    /// Point is overwritten, not added to, and the cast truncates: index 1, rate 2.5 and 7 minutes
    /// give (int)17.5 = 17. Any index other than 1–3 uses the first rate.
    /// </summary>
    public void UpdatePoint(int index, float minutes)
    {
        switch(index)
        {
            default:
            case 0:
                Point = (int)(IncrementPointOfTime1 * minutes);
                break;

            case 1:
                Point = (int)(IncrementPointOfTime2 * minutes);
                break;

            case 2:
                Point = (int)(IncrementPointOfTime3 * minutes);
                break;

            case 3:
                Point = (int)(IncrementPointOfTime4 * minutes);
                break;
        }
    }


}
