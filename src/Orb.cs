/*
 * An orb prize. It is tagged for saving with two random indices, checked for loss each frame and
 * moved by the maelstrom each physics step. Pocketing adds an orb count in Status and pays no
 * coins. Both pocketing and side loss destroy it.
 */
using UnityEngine;

public class Orb : IMedalBase
{

    void Start()
    {
        SaveType.val = (int)MedalMng.EReqType.EREQ_ORB;
        SaveTypeIndex.val = (int)(UnityEngine.Random.value * 10000);
        SaveTypeSubIndex.val = (int)(UnityEngine.Random.value * 10000);
    }

    void Update()
    {
        ForceLost();
    }

    void FixedUpdate()
    {
        MaelStromExe();
    }

    //セーブ取得
    public override void Pocket()
    {
        Status.OrbCount();
        //サウンド
        SoundManager.PlaySE("ORB_GET");
        Destroy(gameObject);
    }
    public override void SidePocket()
    {
        //サウンド
        SoundManager.PlaySE("COIN_LOSE");
        Destroy(gameObject);
    }
}
