/*
 * A monster medal prize whose No, 1 to 4, picks a monster slot. Start tags it for saving as a
 * monster with index No - 1, and Update and FixedUpdate run the shared IMedalBase movement
 * handlers. Pocket calls the monster held in slot No - 1, pays coins and destroys the medal.
 */
using UnityEngine;

public class MonsterMedal : IMedalBase
{
    public int No;//モンスター番号

    void Start()
    {
        SaveType.val = (int)MedalMng.EReqType.EREQ_MONSTER;
        SaveTypeIndex.val = No - 1;//index値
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
        // Any No outside 1 to 4 calls no monster, but still pays the coin and plays the sound
        // below.
        switch(No)
        {
            case 1:
                PlayerMonsterMng.Call(MonsterStatus.GetSlotMonster(0).MonsterID, No - 1);
                break;
            case 2:
                PlayerMonsterMng.Call(MonsterStatus.GetSlotMonster(1).MonsterID, No - 1);
                break;
            case 3:
                PlayerMonsterMng.Call(MonsterStatus.GetSlotMonster(2).MonsterID, No - 1);
                break;
            case 4:
                PlayerMonsterMng.Call(MonsterStatus.GetSlotMonster(3).MonsterID, No - 1);
                break;
        }

        // One coin times the multiplier, whichever monster was called.
        MedalMng.CoinCount(GimmickMng.GetCoinTwice());
        //サウンド
        SoundManager.PlaySE("COIN_MONSTER");
        Destroy(gameObject);
    }

    public override void SidePocket()
    {
        //サウンド
        SoundManager.PlaySE("COIN_LOSE");
        Destroy(gameObject);
    }
}
