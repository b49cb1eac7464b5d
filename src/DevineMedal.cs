/*
 * A special medal that saves itself as item index 3 and moves with the shared medal helpers. When
 * pocketed it credits coins, starts the DevineGrace effect through GimmickMng and plays its sound
 * before destroying itself.
 */
using UnityEngine;

public class DevineMedal : IMedalBase {
	
	// Use this for initialization
	void Start () {
        SaveType.val      = (int)MedalMng.EReqType.EREQ_ITEM;
        SaveTypeIndex.val = 3;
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
    public override void Pocket(){
        // Without a GimmickMng the value passed here is 1.
        MedalMng.CoinCount( GimmickMng.GetCoinTwice() );
        GimmickMng.DevineGraceStart();
        SoundManager.PlaySE("COIN_GOD",false);
        Destroy( gameObject );
    }
    public override void SidePocket(){
        SoundManager.PlaySE("COIN_LOSE",false);
        Destroy( gameObject );
    }
}
