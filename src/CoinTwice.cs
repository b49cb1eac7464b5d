using UnityEngine;

//----------------------------------------------------
// コイン獲得倍率（ショップのx2/x3）
// GimmickMngの子オブジェクトに付ける
//----------------------------------------------------
public class CoinTwice : MonoBehaviour {

	// 有効時間（ショップの表記どおり4時間）
	private const float twiceSec = 4.0f * 60.0f * 60.0f;

	private bool  isEnable;
	private int   upCount = 1;
	private float time;

	/// <summary>
	/// Starts the boost at up times (the shop passes its shopID: 2 for x2, 3 for x3) for four hours;
	/// a second purchase replaces the rate and restarts the time.
	/// </summary>
	public void SetEnable( int up ){
		upCount  = up;
		time     = twiceSec;
		isEnable = true;
	}

	public bool IsEnable(){
		return isEnable;
	}

	// 獲得コインに掛ける倍率（無効時は1）
	public int GetUpCount(){
		if( isEnable ){ return upCount; }
		return 1;
	}

	public float GetTwiceTime(){
		return time;
	}

	// セーブからの復帰用：残り時間だけを戻す
	public void SetTwiceTime( float t ){
		time = t;
	}

	// Update is called once per frame
	void Update () {
		if( isEnable ){
			// Counts down on game time, like the other gimmick timers.
			time -= TimeMng.DeltaTime( TimeMng.Type.GAMETIME );
			if( time <= 0.0f ){
				time     = 0.0f;
				isEnable = false;
				upCount  = 1;
			}
		}
	}
}
