using UnityEngine;

//----------------------------------------------------
// ゲーム画面の演出表示
// 0:レベルアップ 1:壁 2:高速射出 3:ギフト 4:ゼウスの剣
//----------------------------------------------------
public class CoinEffect : MonoBehaviour {

	private static CoinEffect instance = null;

	public GameObject[] prefEffect;		// 種類ごとの演出プレハブ

	/// <summary>
	/// Like UIFactory, makes an object if the scene has none; one made so has no prefabs.
	/// </summary>
	public static CoinEffect Instance(){
		if( instance == null ){
			GameObject gameObject = new GameObject("CoinEffect");
			instance = gameObject.AddComponent<CoinEffect>();
		}
		return instance;
	}

	void Awake(){
		if( instance == null ){
			instance = this;
		} else if( instance != this ){
			Destroy( gameObject );
		}
	}

	// 演出を出す（しばらくすると自分で消える）
	public void Init( int kind ){
		GameObject effect = Util.InstantiateChild( transform, prefEffect[kind] );
		effect.AddComponent<TimedObjectDestructor>();
	}
}
