using UnityEngine;
using UnityEngine.Advertisements;
using System;

//
//	広告を表示する.
//
public class AdsenceManager : MonoBehaviour
{
	public string gameID;			//ゲームID

	public bool enableTestMode = true;		//テストモード

	private static AdsenceManager instance = null;		//Singleton参照用

	/// <summary>
	///	Singleton参照用インスタンス取得
	/// </summary>
	/// <returns>インスタンス.</returns>
	public static AdsenceManager Instance()
	{
		if (instance == null) {
			//インスタンスが生成されていなければ、Singleton参照用のゲームオブジェクトを作って追加する
			var go = new GameObject ("AdsenceManager");
			// AddComponent runs Awake at once, which already sets instance and initialises ads.
			// The assignment stores the same component.
			instance = go.AddComponent<AdsenceManager> ();
		}
		return instance;
	}

    /// <summary>
    /// 広告再生するかどうか.
    /// </summary>
    public bool IsPlay()
    {
        // Play shows without checking this, so callers check IsPlay first.
        return Advertisement.isSupported && Advertisement.IsReady();
    }

	/// <summary>
	/// 広告を再生する.
	/// </summary>
	public void Play( System.Action OnFinished=null, System.Action OnFailed=null, System.Action OnSkipped=null)
	{
		// Exactly one callback runs per show, chosen by ShowResult. A null callback is skipped.
		Action<ShowResult> show_callback = ( result ) => {
			if (result == ShowResult.Finished) {
				//!< 広告完了時処理
				if (OnFinished != null) {
					OnFinished.Invoke ();
				}
			} else if (result == ShowResult.Failed) {
				//!< 広告失敗時処理
				if (OnFailed != null) {
					OnFailed.Invoke ();
				}
			} else if (result == ShowResult.Skipped) {
				//!< 広告飛ばし時処理
				if (OnSkipped != null) {
					OnSkipped.Invoke ();
				}
			}
		};

		ShowOptions options = new ShowOptions();
		options.resultCallback = show_callback;     //ステータスの返却処理

		Advertisement.Show (null, options);
	}
		
	//! 開始処理
	void Awake(){
		//自分自身を参照していなければ自分自身を渡す
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}

		if(Advertisement.isSupported){
			// A gameID set in the inspector is kept; only an empty one gets the placeholder. Every
			// instance's Awake runs this, not only the first.
			if (string.IsNullOrEmpty(gameID)) {
				gameID = "YOUR_UNITY_ADS_GAME_ID";
			}
			//ゲームIDで初期化する
			Advertisement.Initialize(gameID, enableTestMode);
		}else{
			Debug.Log("プラットフォームがUnityAdsに対応していません");
		}
	}

}
