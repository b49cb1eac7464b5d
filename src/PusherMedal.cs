/*
 * An item medal saved with index 0. It moves like the other prize medals. When pocketed, it pays
 * one coin times the multiplier, starts GimmickMng's wall and destroys itself. Side loss only
 * plays a sound.
 */
using UnityEngine;

public class PusherMedal : IMedalBase
{
    void Start()
    {
        SaveType.val = (int)MedalMng.EReqType.EREQ_ITEM;
        SaveTypeIndex.val = 0;
        SaveTypeSubIndex.val = (int)(UnityEngine.Random.value * 10000);
    }

    void Update()
    {
        ForceLost();
        ShowerMoveExe();
        PrizeMoveExe();
    }

    void FixedUpdate()
    {
        PrizeMoveFixedExe();
        MaelStromExe();
    }

    //セーブ取得
    public override void Pocket()
    {
        MedalMng.CoinCount(GimmickMng.GetCoinTwice());
        GimmickMng.WallStart();
        //サウンド
        SoundManager.PlaySE("COIN_MAGMA");
        Destroy(gameObject);
    }
    public override void SidePocket()
    {
        //サウンド
        SoundManager.PlaySE("COIN_LOSE");
        Destroy(gameObject);
    }
}
