/*
 * An item medal saved with index 1, using the same movement handlers as the other prize medals.
 * When pocketed, it starts rapid fire, which MedalShooter checks to allow free, faster shots, then
 * pays one coin times the multiplier and destroys itself.
 */
using UnityEngine;

public class RapidMedal : IMedalBase
{
    void Start()
    {
        SaveType.val = (int)MedalMng.EReqType.EREQ_ITEM;
        SaveTypeIndex.val = 1;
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
        GimmickMng.RapidFireStart();
        MedalMng.CoinCount(GimmickMng.GetCoinTwice());
        //サウンド
        SoundManager.PlaySE("COIN_LIGHTNING");
        Destroy(gameObject);
    }

    public override void SidePocket()
    {
        //サウンド
        SoundManager.PlaySE("COIN_LOSE");
        Destroy(gameObject);
    }
}
