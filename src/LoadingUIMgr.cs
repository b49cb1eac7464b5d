/*
 * Keeps two overlays across scenes: a network indicator drawn at a chosen alpha, and a loading
 * screen with a fill gauge. Callers reach them through Instance(), which is null until the first
 * copy's Awake. Later copies destroy themselves.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通信中インジケータとローディング画面(ゲージ付き)。
/// Title で生成され、シーンをまたいで残る(MainGame・Gacha・ランキング・課金からも使う)。
/// </summary>
public class LoadingUIMgr : MonoBehaviour {
	private static LoadingUIMgr instance = null;

	public CanvasGroup indicator;	// 通信中インジケータ(alphaで見え方を変える)
	public GameObject loading;		// ローディング画面
	public Image gauge;				// ローディングゲージ(fillAmount 0～1)

	public static LoadingUIMgr Instance()
	{
		return instance;
	}

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(this.gameObject);

			// Both overlays start hidden on the kept instance.
			indicator.gameObject.SetActive(false);
			loading.SetActive(false);
		} else {
			// 二つ目(各シーンに置かれたもの)は破棄
			Destroy(this.gameObject);
		}
	}

	// インジケータ表示 alpha 0 なら見えないが操作は止める
	public void OpenIndicator(float alpha = 1.0f)
	{
		indicator.alpha = alpha;
		// The object is activated even at alpha 0, so the indicator is present though unseen.
		indicator.gameObject.SetActive(true);
	}

	public void CloseIndicator()
	{
		indicator.gameObject.SetActive(false);
	}

	// ローディング画面表示 rate はゲージの初期値
	public void OpenLoading(float rate)
	{
		// The gauge is set before showing, so the screen opens at rate rather than at the last
		// run's fill.
		gauge.fillAmount = rate;
		loading.SetActive(true);
	}

	// ゲージ更新 (0～1)
	public void LoadingGauge(float rate)
	{
		gauge.fillAmount = rate;
	}

	public void CloseLoading()
	{
		loading.SetActive(false);
	}
}
