using UnityEngine;

/// <summary>
/// Holds the tuning values for prizes. Only the first instance that wakes up is kept as the shared
/// instance.
/// </summary>
public class PrizeMng : MonoBehaviour {
    public static PrizeMng instance = null;     //インスタンス変数

    public float WallSec;                       //ウォール発動時間
    public int MedalBonus;                      //メダルBonus数
    public int GiftNum;                         //プレゼント数
    public float RapidFireSec;                  //ハンマー秒

    private int[][] prizeCount;

    private void Awake() {
        //	PrizeMngのインスタンスがあるならコンポーネントを破棄
        if (instance == null) {
            instance = gameObject.GetComponent<PrizeMng>();
        }
        else {
            // A second PrizeMng destroys its whole GameObject, not just this component, so it must
            // not share an object with other needed parts.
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
