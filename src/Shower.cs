/*
 * Drops a batch of medals over time. After ShowerMng creates it, SetType or SetJackPot picks a
 * weighted table and a total count and moves the state out of NONE. Each frame, showerCount waits
 * for a delay of 0.2 s (normal) or 0.05 s (jackpot), then releases a small random number of
 * medals. Each medal is chosen by getChoice and spawned either behind the field (normal) or at
 * fixed side spots and then scattered inward (jackpot). In the frame the count reaches zero, the
 * shower asks ShowerMng to delete it by ID.
 */
using UnityEngine;

public class Shower : MonoBehaviour
{
    private enum EShowerState
    {
        NONE,
        NORMAL,
        JACKPOT,
    }

    // 抽選値
    struct STyusen
    {
        public int index;
        public float rate;

        public STyusen(int i, float r)
        {
            index = i;
            rate = r;
        }
    }

    // 抽選テーブル
    public GameObject[] ShowerMedal;
    /// <summary>
    /// Weighted entries whose rates are percentages, added in order by getChoice; every table here
    /// totals 100.
    /// </summary>
    private STyusen[] tyusen;
    public int sameNum;

    /// <summary>
    /// Medals still to drop. showerCount subtracts each released batch, and setTyusenTbl or
    /// SetJackPot overwrite the starting value.
    /// </summary>
    private int showerNum = 20;
    private int showerID;
    private int makeNum;
    /// <summary>
    /// Seconds gathered since the last batch; reset only when a batch is released.
    /// </summary>
    private float makeSec;
    private int slotEmpty;
    private int tyusenType;
    private bool jackpotFlg;
    private EShowerState state;

    public int ID
    {
        get
        {
            return (showerID);
        }
        set
        {
            showerID = value;
        }
    }

    public int TyusenType
    {
        get
        {
            return (tyusenType);
        }
    }

    public int SameNum
    {
        get
        {
            return (sameNum);
        }
        set
        {
            sameNum = value;
        }
    }

    public int ShowerNum
    {
        get
        {
            return (showerNum);
        }
        set
        {
            showerNum = value;
        }
    }

    public int MakeNum
    {
        get
        {
            return (makeNum);
        }
        set
        {
            makeNum = value;
        }
    }

    public bool JackpotFlg
    {
        get
        {
            return (jackpotFlg);
        }
        set
        {
            jackpotFlg = value;
        }
    }

    public void SetType(int type)
    {
        // 抽選設定値
        // 抽選ルーチンに入る前に指定してください
        tyusenType = type;
        // setTyusenTbl reads tyusenType and overwrites showerNum, so the bonus below must be added
        // afterwards. For example, type 2 at bonus level 3 gives 3 + 2 = 5 medals.
        setTyusenTbl();

        // ボーナスアップレベルに応じて枚数を増やす
        switch (MonsterStatus.BonusUpLevel())
        {
            case 1:
                showerNum += 1;
                break;

            case 2:
            case 3:
                showerNum += 2;
                break;

            case 4:
            case 5:
            case 6:
                showerNum += 3;
                break;

            case 7:
                showerNum += 4;
                break;
        }

        // ステートを設定
        state = EShowerState.NORMAL;
    }

    public void SetJackPot(int num)
    {
        tyusenType = 100;
        // Case 100 sets only the table, so num alone decides the jackpot count, with no
        // bonus-level increase.
        setTyusenTbl();

        showerNum = num;
        jackpotFlg = true;

        // ステートを設定
        state = EShowerState.JACKPOT;
    }

    void Awake()
    {
    }

    void Start()
    {
        // Read once at start; getChoice replaces any pick with an index above it by the plain
        // medal 0 (-1: all four slots are full, every pick stays).
        slotEmpty = MonsterStatus.EmptySlot();
    }

    void Update()
    {
        switch (state)
        {
            case EShowerState.NORMAL:
                normalExe();
                break;

            case EShowerState.JACKPOT:
                jackpotExe();
                break;
        }
    }

    // 普通にコインの雨を降らせる
    private void normalExe()
    {
        // The number released this frame, already subtracted from showerNum by showerCount.
        int makeNum = showerCount();
        int j, rnd;
        Vector3 pos;
        if (makeNum > 0)
        {
        }
        for (j = 0; j < makeNum; j++)
        {
            rnd = getChoice();
            pos = getCoinBackPos();
            // ShowerMedal needs at least five prefabs, because getChoice can return indices 0
            // through 4.
            GameObject medal = Instantiate(ShowerMedal[rnd], pos, Quaternion.identity);
            medal.transform.parent = MedalMng.GetMedalParent();
        }

        if (showerNum <= 0)
        {
            // The shower is deleted in the same frame its last medals are spawned.
            ShowerMng.Delete(showerID);
        }
    }

    // コインを散らす
    private void jackpotExe()
    {
        int makeNum = showerCount();
        int j, rnd;
        Vector3 pos, optional;
        if (makeNum > 0)
        {
        }
        for (j = 0; j < makeNum; j++)
        {
            rnd = getChoice();
            pos = getCoinPos();
            GameObject medal = Instantiate(ShowerMedal[rnd], pos, Quaternion.identity);
            medal.transform.parent = MedalMng.GetMedalParent();

            // Scatter offset: z falls between -1 and 3.8, and x pushes toward the opposite side.
            // For example, a spawn at x = 4 gets an x offset between -2.5 and -1.0.
            optional = new Vector3(0, 0, -1 + UnityEngine.Random.value * 4.8f);//両サイドにコインを散らす
            if (pos.x > 0)
            {
                optional.x = -2.5f + UnityEngine.Random.value * 1.5f;
            }
            else
            {
                optional.x = 2.5f - UnityEngine.Random.value * 1.5f;
            }
            medal.GetComponent<IMedalBase>().Shower(optional);
        }

        if (showerNum <= 0)
        {
            ShowerMng.Delete(showerID);
        }
    }

    // 枚数カウント
    private int showerCount()
    {
        makeSec += TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
        if (jackpotFlg)
        {
            if (makeSec <= 0.05f)
            {
                return (0);
            }
        }
        else
        {
            if (makeSec <= 0.2f)
            {
                return (0);
            }
        }

        // Releasing resets the timer, so batches come at most once per delay period.
        makeSec = 0;

        // With sameNum set to 2, make is 0 or 1 (2 only when Random.value is exactly 1). A 0
        // result still restarts the delay.
        int make = (int)(Random.value * sameNum);

        // Clamps the last batch so showerNum never goes below zero.
        if (showerNum - make < 0)
        {
            make = showerNum;
        }

        showerNum -= make;

        return (make);
    }

    // 抽選ルーチン
    private int getChoice()
    {
        int ret = 0;
        float rate = 0;
        int cnt = tyusen.Length;
        // A cumulative search over a roll from 0 to 100. For example, a roll of 98.3 passes entry
        // 0 at 98 and lands on index 1 at 98.5. If no running sum reaches the roll, ret stays 0.
        float max = UnityEngine.Random.value * 100;

        for (int i = 0; i < cnt; i++)
        {
            rate += tyusen[i].rate;
            if (rate >= max)
            {
                ret = tyusen[i].index;
                break;
            }
        }
        // For example, with slotEmpty at 2, picks of 3 or 4 become the plain medal 0.
        if (slotEmpty >= 0 && ret > slotEmpty)
        {
            ret = 0;
        }

        return ret;
    }

    private Vector3 getCoinBackPos()
    {
        // x falls between -1.5 and 1.5, y between 10 and 12, and z is fixed at 13.
        Vector3 pos = new Vector3((UnityEngine.Random.value - 0.5f) * 3, 10.0f + UnityEngine.Random.value * 2, 13.0f);
        return pos;
    }

    //コインの散らばる位置
    private Vector3 getCoinPos()
    {
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
        // sw starts from 0 to 5. Odd values gain 6 and select the left-side (negative x) spots, so
        // 0, 2 and 4 stay on the right while 1, 3 and 5 become 7, 9 and 11. Every medal in one
        // batch gets the same spot, because showerNum changes only between batches.
        int sw = showerNum % 6;
        if ((sw & 1) == 1)
        {
            sw += 6;
        }

        Vector3[] coinpos = {
        new Vector3( 4.0f,10.0f,0.5f),
        new Vector3( 3.0f,10.0f,1.5f),
        new Vector3( 2.5f,10.0f,2.5f),
        new Vector3( 4.0f, 8.0f,0.5f),
        new Vector3( 3.0f, 8.0f,1.5f),
        new Vector3( 2.5f, 8.0f,2.5f),
        new Vector3(-4.0f,10.0f,0.5f),
        new Vector3(-3.0f,10.0f,1.5f),
        new Vector3(-2.5f,10.0f,2.5f),
        new Vector3(-4.0f, 8.0f,0.5f),
        new Vector3(-3.0f, 8.0f,1.5f),
        new Vector3(-2.5f, 8.0f,2.5f),
    };

        pos = coinpos[sw];

        return (pos);
    }

    //抽選テーブルのセット
    private void setTyusenTbl()
    {
        // Every table resets the batch limit to 2, which overrides any SameNum set before SetType
        // or SetJackPot.
        sameNum = 2;

        switch (tyusenType)
        {
            case 0:
            case 1:
                showerNum = 2;
                tyusen = new STyusen[] {
                                new STyusen(0, 98.0f),
                                new STyusen(1, 0.5f),
                                new STyusen(2, 0.5f),
                                new STyusen(3, 0.5f),
                                new STyusen(4, 0.5f),
                            };
                break;

            case 2:
                showerNum = 3;
                tyusen = new STyusen[] {
                                new STyusen(0, 98.0f),
                                new STyusen(1, 0.5f),
                                new STyusen(2, 0.5f),
                                new STyusen(3, 0.5f),
                                new STyusen(4, 0.5f),
                            };
                break;

            case 3:
                showerNum = 4;
                tyusen = new STyusen[] {
                                new STyusen(0, 98.0f),
                                new STyusen(1, 0.5f),
                                new STyusen(2, 0.5f),
                                new STyusen(3, 0.5f),
                                new STyusen(4, 0.5f),
                            };
                break;

            case 100://ジャックポット 
                tyusen = new STyusen[] {
                                new STyusen(0, 98.0f),
                                new STyusen(1, 0.5f),
                                new STyusen(2, 0.5f),
                                new STyusen(3, 0.5f),
                                new STyusen(4, 0.5f),
                            };
                break;
        }
    }
}
