/*
 * Sends game events to Firebase Analytics, one static method per event. Each method makes a single
 * LogEvent call with a fixed event name and at most one parameter. Nothing is buffered, counted or
 * checked here, so each caller decides when and how often its event fires.
 */
using Firebase.Analytics;

/// <summary>
/// ゲームのイベントを Firebase Analytics に送る。
/// </summary>
public static class Analytics {

	// 初回起動(セーブファイルなし)
	public static void GameFirstStart()
	{
		FirebaseAnalytics.LogEvent("game_first_start");
	}

	// 2回目以降の起動(セーブファイルあり)
	public static void GameReStart()
	{
		FirebaseAnalytics.LogEvent("game_restart");
	}

	// 課金アイテム購入 (プロダクトID)
	public static void PurchaseBuy(string item)
	{
		// The product ID goes out as the string parameter item_id. ItemBuy sends an int under the
		// same parameter name, so the two events differ only in event name and value type.
		FirebaseAnalytics.LogEvent("purchase_buy", "item_id", item);
	}

	// ショップのアイテム購入 (アイテム番号)
	public static void ItemBuy(int item)
	{
		FirebaseAnalytics.LogEvent("item_buy", "item_id", item);
	}

	// 召喚獣の攻撃 (スロット)
	public static void MonsterAttack(int slot)
	{
		FirebaseAnalytics.LogEvent("monster_attack", "slot", slot);
	}

	// 弱攻撃 (スロット)
	public static void WeakAttack(int slot)
	{
		FirebaseAnalytics.LogEvent("weak_attack", "slot", slot);
	}

	// 倒した敵の数
	public static void EnemyCount(int count)
	{
		FirebaseAnalytics.LogEvent("enemy_count", "count", count);
	}

	// プレイヤーレベルアップ
	public static void LevelUp(int level)
	{
		FirebaseAnalytics.LogEvent("level_up", "level", level);
	}
}
