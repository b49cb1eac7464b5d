/*
 * A gift medal that saves itself as item index 2 and moves with the shared medal helpers. When
 * pocketed it credits coins, asks GimmickMng to start the prize gift and plays its sound before
 * destroying itself.
 */
using UnityEngine;

public class GiftMedal : IMedalBase {
	
	// Use this for initialization
	void Start () {
        SaveType.val = (int)MedalMng.EReqType.EREQ_ITEM;
        SaveTypeIndex.val = 2;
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
        MedalMng.CoinCount( GimmickMng.GetCoinTwice() );
        GimmickMng.GiftStart();
        SoundManager.PlaySE("COIN_GIFT",false);
        Destroy( gameObject );
    }
    public override void SidePocket(){
        SoundManager.PlaySE("COIN_LOSE",false);
        Destroy( gameObject );
    }
}
