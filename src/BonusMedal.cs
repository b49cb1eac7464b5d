using UnityEngine;

public class BonusMedal : IMedalBase {	
	public int  Lv;
	public int  Num;
	
	// Use this for initialization
	void Start () {
        SaveType.val = (int)MedalMng.EReqType.EREQ_BONUS;
        // Bonus medals follow the three exp medals in MedalMng.MedalBonus, so Lv 1 is index 3.
        SaveTypeIndex.val = Lv + 2;
        // Random sub-index from 0 to 9999.
        SaveTypeSubIndex.val = (int)( Random.value * 10000.0f );
    }
	
	// Update is called once per frame
	void Update () {
		ForceLost();
        ShowerMoveExe();
        PrizeMoveExe();
	}

    void FixedUpdate(){
        PrizeMoveFixedExe();
		MaelStromExe();
    }

    public void ReqShower(){
        MedalMng.ReqBonusMedal( Lv );
    }

    public override void Pocket(){
        ReqShower();
        Status.AddExp( new CryptInt( 1 ) );
        // The coin credit uses the current multiplier, which is 1 when the bonus is off or no
        // manager exists.
        MedalMng.CoinCount( GimmickMng.GetCoinTwice() );
        SoundManager.PlaySE("MEDAL_BONUS",false);
        Destroy( gameObject );
    }
    public override void SidePocket(){
        SoundManager.PlaySE("COIN_LOSE",false);
        Destroy( gameObject );
    }
	public override void OtherCollision( Collision cinfo ){}
}
