/*
 * Draws n monsters by weighted random pick among the MonsterTbl entries whose draw window contains
 * the current time. Only the latest batch is kept for GetResult.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ガチャ抽選
///   MonsterTbl の抽選列で引く：TyusenDis が重み、TyusenStart〜TyusenEnd（UNIX時間・秒）が
///   引ける期間。最後に引いた結果を保持する。
/// </summary>
public class GachaManager
{
	List<MonsterData> m_Result = new List<MonsterData>();

	// n 体抽選（前回の結果は捨てる）
	public void ExecGacha( int n )
	{
		m_Result = new List<MonsterData>();

		// 期間内のモンスターを候補にする（重み 0 は当たらない、候補なしなら結果は空）
		long now = CommonFunc.UnixEpochTimeNow();
		List<MonsterData> candidates = new List<MonsterData>();
		int total = 0;
		for( int i = 0; i < MonsterTbl.Count; i++ )
		{
			MonsterData data = MonsterTbl.Instance.GetDataFormIndex(i);
			// The window is inclusive at both ends: now equal to TyusenStart or TyusenEnd still
			// counts.
			if( now < data.TyusenStart || data.TyusenEnd < now ) continue;

			candidates.Add(data);
			total += data.TyusenDis;
		}

		for( int k = 0; k < n; k++ )
		{
			// The upper bound is exclusive. With weights 3 and 1 the total is 4: rnd 0 to 2 picks
			// the first and 3 picks the second. With a total of 0, rnd stays 0, never goes below
			// 0, and nothing is added.
			int rnd = Random.Range(0, total);
			for( int i = 0; i < candidates.Count; i++ )
			{
				rnd -= candidates[i].TyusenDis;
				if( rnd < 0 )
				{
					m_Result.Add(candidates[i]);
					break;
				}
			}
		}
	}

	// 最後の抽選結果
	public List<MonsterData> GetResult()
	{
		return m_Result;
	}
}
