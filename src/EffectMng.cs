/*
 * Spawns board effects from a prefab array indexed by Type. The static Play calls forward to the
 * instance set in Awake and do nothing while there is none. Each effect gets a
 * TimedObjectDestructor. It is either parented under this manager at a world pose or attached to a
 * target so it moves with it.
 */
using UnityEngine;

//----------------------------------------------------
// メダル盤面のエフェクト
//----------------------------------------------------
public class EffectMng : MonoBehaviour {

	public enum Type {
		COIN_GET,		// ポケットイン
		COIN_LOST,		// サイドポケット
		HIT_COIN,		// 景品に当たった
		LIGHTNING,		// 高速射出の雷
	}

	public static EffectMng instance = null;

	/// <summary>
	/// Entries must follow the Type enum order, because play indexes this array by (int)type.
	/// </summary>
	public GameObject[] prefEffect;		// Typeごとのエフェクトプレハブ

	// 位置と回転を指定して出す
	public static void Play( Type type, Vector3 pos, Vector3 rot ){
		if( instance != null ){ instance.play( type, pos, rot ); }
	}
	// 対象に付けて出す（対象と一緒に動く）
	public static void Play( Type type, Transform target ){
		if( instance != null ){ instance.play( type, target ); }
	}

	void Awake(){
		if( instance == null ){
			instance = gameObject.GetComponent< EffectMng >();
		} else {
			// A later copy destroys its whole GameObject, leaving the first one as the target of
			// Play.
			Destroy( gameObject );
		}
	}

	private void play( Type type, Vector3 pos, Vector3 rot ){
		GameObject effect = Instantiate( prefEffect[(int)type], pos, Quaternion.Euler( rot ) );
		effect.transform.parent = transform;
		effect.AddComponent<TimedObjectDestructor>();
	}

	private void play( Type type, Transform target ){
		GameObject effect = Util.InstantiateChild( target, prefEffect[(int)type] );
		effect.AddComponent<TimedObjectDestructor>();
	}
}
