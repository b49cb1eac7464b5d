/// <summary>
/// デバッグ機能の状態。
/// SetDebugActive はデバッグ表示(GameDebug)を出せるようにするだけで、制限は外さない。
/// コイン待ち・制限の切り替えはデバッグ表示のトグルから行う。
/// </summary>
public static class GameDebugMng {

	private static bool debugActive = false;	// デバッグ表示を出すか
	private static bool coinWait = true;		// 発射の待ち時間あり(リリースと同じ)
	private static bool limit = false;			// 発射制限の解除(リリースはなし)

	// デバッグ表示の有効/無効
	public static void SetDebugActive(bool active)
	{
		debugActive = active;
		// The flag is stored first so it holds even when no GameDebug exists yet. When one exists,
		// both the component and its object follow the flag.
		if (GameDebug.instance != null) {
			GameDebug.instance.enabled = active;
			GameDebug.instance.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Reports the stored flag, not the state of the GameDebug object.
	/// </summary>
	public static bool IsDebugActive()
	{
		return debugActive;
	}

	// 発射の待ち時間を守るか
	public static bool CoinWaitFlg()
	{
		return coinWait;
	}

	public static void SetCoinWaitFlg(bool on)
	{
		coinWait = on;
	}

	// 発射制限(待ち時間・手持ちコイン)を解除するか
	public static bool LimitFlg()
	{
		return limit;
	}

	public static void SetLimitFlg(bool on)
	{
		limit = on;
	}
}
