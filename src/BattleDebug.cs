/*
 * Singleton debug component whose public handlers spawn a character through PeapleMng.Reg, call
 * PlayerMonsterMng.Call with fixed values, or remove monsters through PlayerMonsterMng.Del;
 * IsDebug reports false regardless of debugFlg.
 */
using UnityEngine;

public class BattleDebug : MonoBehaviour{

	public static BattleDebug instance = null;

	private bool debugFlg;

	// デバッグフラグを返す
	public static bool IsDebug(){
		// デバッグ実装されていないので、常にfalseに

		return false;
	}

	// Use this for initialization
	void Awake () {
		// The first instance claims the static slot, and every later copy destroys its own
		// GameObject.
		if ( instance == null) {
			instance = this.gameObject.GetComponent< BattleDebug >();
		} else {
			// 重複生成防止
			Destroy(this.gameObject);
		}
	}
	
	void Start () {

	}

	void Update () {

	}

	// ゲーム実行用キャラ生成
	public void OnSoldier(){
		PeapleMng.Reg ( 0 );
	}

	// 召喚獣１
	public void OnMonster1(){
		PlayerMonsterMng.Call ( new CryptInt( 1 ), 0 );
	}
	
	// 召喚獣２
	public void OnMonster2(){
		PlayerMonsterMng.Call ( new CryptInt( 70 ), 1  );
	}
	
	// 召喚獣３
	public void OnMonster3(){
		PlayerMonsterMng.Call ( new CryptInt( 100 ), 2 );
	}
	
	// 召喚獣４
	public void OnMonster4(){
		PlayerMonsterMng.Call ( new CryptInt( 150 ), 3 );
	}

	// 召喚獣削除
	public void OnMonsterDel(){
		PlayerMonsterMng.Del();
	}

}
