/*
 * Keeps one multiplier per Type channel, each starting at 1, so every use reads Time.deltaTime
 * scaled its own way.
 */
using UnityEngine;

//-----------------------------------------
// 時間管理
//   用途ごとの時間の流れ（スケール）を持つ
//-----------------------------------------
public static class TimeMng {
	public enum Type {
		GLOBAL,		// 全体
		GAMETIME,	// ゲーム（メダル）
		PLAYTIME,	// プレイ時間（コイン回復）
		BATTLE,		// バトル（カットイン中は止める）
		NETWORK,	// 通信
		OPTION,		// オプション画面
		Num,
	}

	/// <summary>
	/// Holds one entry per Type before Num. A new Type needs a value here, or its index is out of
	/// range.
	/// </summary>
	static float[] s_Scale = { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };

	// フレームの経過時間（用途のスケールをかけたもの）
	public static float DeltaTime( Type type )
	{
		return Time.deltaTime * s_Scale[(int)type];
	}

	// 時間の流れる速さの設定
	public static void SetScale( Type type, float scale )
	{
		s_Scale[(int)type] = scale;
	}
}
