using UnityEngine;

public class ExpMedal : IMedalBase {
    
    public int  Lv;
    public int  Exp;
    public float Rate;

	// Use this for initialization
	void Start () {
        SaveType.val = (int)MedalMng.EReqType.EREQ_EXP;
        // Exp medals are the first three of MedalMng.MedalBonus, so Lv 1 is index 0.
        SaveTypeIndex.val = Lv - 1;
        SaveTypeSubIndex.val = (int)( Random.value * 10000.0f );
    }
	
	// Update is called once per frame
	void Update () {
		ForceLost();
        PrizeMoveExe();
        ShowerMoveExe();
	}

    void FixedUpdate(){
        PrizeMoveFixedExe();
		MaelStromExe();
    }

    public override void Pocket(){
        // The pocket handler itself adds no experience; the level is handed to MedalMng.
        MedalMng.ReqExpMedal( Lv );
        MedalMng.CoinCount( GimmickMng.GetCoinTwice() );
        SoundManager.PlaySE("MEDAL_EXP",false);
        Destroy( gameObject );
    }
    public override void SidePocket(){
        SoundManager.PlaySE("COIN_LOSE",false);
        Destroy( gameObject );
    }
}
