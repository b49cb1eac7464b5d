/*
 * A bonus tower prize. On Start it tags itself for saving as a tower with its size and a random
 * sub-index, then each frame runs the shared IMedalBase handlers for loss, shower movement and
 * rising. Pocketing pays 50 coins for Small or 100 for Large, times the coin multiplier, and adds
 * the same base amount as experience. Falling off the side only plays a sound. Either way the
 * tower is destroyed.
 */
using UnityEngine;

public class MedalTower : IMedalBase
{
    public enum TowerType
    {
        Small = 0,
        Large
    }

    //獲得メダル枚数テーブル
    private readonly int[] m_GetCoinNumTable = { 50, 100 };

    //タワータイプ
    [SerializeField]
    private TowerType m_TowerType;

    /// <summary>
    /// タワータイプ
    /// </summary>
    public TowerType towerType
    {
        get
        {
            return m_TowerType;
        }
    }

    void Start()
    {
        SaveType.val = (int)MedalMng.EReqType.EREQ_TOWER;
        SaveTypeIndex.val = (int)m_TowerType;
        // Random sub-index from 0 to 9999, or 10000 only if Random.value returns exactly 1.
        SaveTypeSubIndex.val = (int)(UnityEngine.Random.value * 10000);

        //子オブジェクトのサイズを等倍にする
        for(int i = 0; i < transform.childCount; i ++)
        {
            // Every direct child is reset to unit scale; grandchildren are left untouched.
            transform.GetChild(i).localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }

    void Update()
    {
        ForceLost();
        ShowerMoveExe();
        RiseExe();
    }

    public override void Pocket()
    {
        //ポケットイン音声
        SoundManager.PlaySE("MEDAL_GET");

        //獲得表示枚数
        int num = m_GetCoinNumTable[(int)m_TowerType];
        //メダル枚数増加
        MedalMng.CoinCount(num * GimmickMng.GetCoinTwice());

        //人口
        PeapleMng.Reg(0);

        //経験値取得
        Status.AddExp(new CryptInt(num));

        Destroy(gameObject);
    }

    public override void SidePocket()
    {
        //サウンド
        SoundManager.PlaySE("COIN_LOSE");
        Destroy(gameObject);
    }
}
