using UnityEngine;
using LitJson;	// Plugins以下のjsonデータ

public class MonsterResource : MonoBehaviour {

	static	MonsterResource	instance = null;	// シングルトン

	// Use this for initialization
	void Awake () {
		// インスタンスがなければ自分を登録
		if (instance == null) {
			// The first instance registers itself and survives scene loads; later copies destroy
			// their whole GameObject so only one stays.
			instance = gameObject.GetComponent<MonsterResource>();
			// シーンを遷移してもDestroyしないようにする
			DontDestroyOnLoad(gameObject);
		}
		// 2個目以降は削除する
		else {
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}
}
