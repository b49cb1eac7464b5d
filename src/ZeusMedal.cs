/*
 * On Start, records an item save type with index 4 and a random sub-index from 0 to 10000.
 * Pocketing it adds GimmickMng.GetCoinTwice() coins and enables the sword, while a side pocket
 * only plays a loss sound. Both paths destroy the object.
 */
using UnityEngine;

public class ZeusMedal : IMedalBase {
	public ZeusMedal() {
    }

//	Start()
    private void Start(){
        SaveType.val = (int)MedalMng.EReqType.EREQ_ITEM;
        SaveTypeIndex.val = 4;
        SaveTypeSubIndex.val = (int)(Random.value*10000.0f);
    }

    private void Update(){
        ForceLost();
        ShowerMoveExe();
        PrizeMoveExe();
    }

    private void FixedUpdate() {
        PrizeMoveFixedExe();
        MaelStromExe();
    }

    public override void Pocket(){
        MedalMng.CoinCount(GimmickMng.GetCoinTwice());
        GimmickMng.SwordEnable();
        SoundManager.PlaySE("COIN_ZEUS");
        Destroy(gameObject);
    }

    public override void SidePocket(){
        SoundManager.PlaySE("COIN_LOSE");
        Destroy(gameObject);
    }
};
