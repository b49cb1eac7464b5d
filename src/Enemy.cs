/*
 * Runs one boss enemy. Create spawns the model, builds its battle status and step controller,
 * computes HP in calcpm and sets up an entrance from EnemyMng's start marker to the position the
 * object was placed at. Update first animates the HP bar, then runs a state machine. State 0 waits
 * for the model (skipping the entrance after a save load), states 1 to 3 play the entrance move,
 * motions and sound, 4 runs battle steps, 5 runs steps after defeat until they end, and 10 is
 * defeated. Damage lowers both the real HP and the bar target; HP never drops below zerochk plus
 * zerodiff, 0 with the defaults, and reaching that floor counts as defeat.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    //se setting
    private static readonly string[] MonsterAppearSE = {
        "APPEAR_SKYDRAGON",
        "APPEAR_DOG",
        "APPEAR_HORSE",
        "APPEAR_BIRD",
        "APPEAR_COW",
        "APPEAR_SNAKEDRAGON"
     };

    /** ボスのレベル */
    private CryptInt enemyLv;

    /** ボスのHP/最大HP */
    private CryptInt enemyHP;
    /// <summary>
    /// Base HP passed to Create; calcpm scales it by level to get the starting and maximum HP.
    /// </summary>
    private CryptInt enemyBaseHP;
    private CryptInt enemyMaxHP;
    public CryptInt GetHP()
    {
        return enemyHP;
    }
    public CryptInt GetMaxHP()
    {
        return enemyMaxHP;
    }
    /// <summary>
    /// Returns the animated bar value, which can lag behind the real HP held in enemyHP.
    /// </summary>
    public float GetActHP()
    {
        return hp_now;
    }

    public CryptInt EnemyHP
    {
        // Setting HP snaps the bar: hp_now and hp_next both take the new value, so no drain
        // animation plays.
        set { 
            enemyHP = value; 
            hp_now = enemyHP.val;
            hp_next = hp_now;
        }
        get { return enemyHP; }
    }

    /** 最大HP */
    public CryptInt EnemyMaxHP
    {
        set
        {
            // hp_base is the start point Damage uses to size the bar's drain rate.
            enemyMaxHP = value;
            hp_base = enemyMaxHP.val;
        }
        get { return enemyMaxHP; }
    }

    /** キャラ関連 */
    public GameObject MonsterMainPrefab;
    private MonsterMain       monster;
    private DmgFlash          dmgflash;
    private MonsterData       monsterData;
    private MonsterBattleStatus battleStatus;
    private StepController    monsterStep;
    public MonsterBattleStatus BattleStatus
    {
        get { return battleStatus; } set { battleStatus = value; }
    }
    public StepController MonsterStep
    {
        get { return monsterStep; }
    }
    public MonsterData Data
    {
        get { return monsterData;  }
    }

    /** 外部用 */
    public bool IsCreate()
    {
        return monster.isCreate;
    }
    public bool IsSetting()
    {
        return isSetting;
    }
    public MonsterMain GetMonsterMain()
    {
        return monster;
    }

    /** HPバー補間 */
    private float hp_base;
    /// <summary>
    /// Target value the bar drains toward; Damage lowers it, clamped at 0.
    /// </summary>
    private float hp_next;
    /// <summary>
    /// Value the bar currently shows; hpaction moves it toward hp_next.
    /// </summary>
    private float hp_now;
    /// <summary>
    /// Drain speed in HP per GAMETIME second, set by Damage.
    /// </summary>
    private float hp_vec;

    //状態
    private int state;
    private int deadstate;

    //ポジション
    private Vector3 appearStartPos;
    private Vector3 appearPos;
    /// <summary>
    /// Elapsed GAMETIME of the entrance move, eased over 2.8 seconds.
    /// </summary>
    private float appearMovVec;
    private float appearTime;
    private Vector3 appearStartRot;
    private Vector3 appearRot;

    private Transform agotrn;
    private float deadtime;
    private Vector3 deadpos;

    /// <summary>
    /// Turns true once the boss stands at its final spot, after the entrance, a save-load skip or
    /// DeadAction.
    /// </summary>
    private bool isSetting;
    /// <summary>
    /// True when Create was called for a boss rebuilt from save data; Update then skips the
    /// entrance.
    /// </summary>
    private bool isSaveLoaded;

    /// <summary>
    /// With zerochk at -10, the HP floor zerochk plus zerodiff works out to 0.
    /// </summary>
    private int zerodiff = 10;  //HP残り値
    private CryptInt zerochk;

    // モンスターのYオフセット
    private float[] yoffsetlist = new float[] {
        15.5f,
        0f,
        0, 
        15.5f,
        0,
        0
    };

    //モデルスケール補正
    private float[] scalelist = new float[] {
        5.0f,
        8.0f,
        8.0f,
        5.0f,
        8.0f,
        5.0f
    };

    /**********************************************************************************/
    /**
     * ダメージを与える
     * dmg 与えるダメージ値
     */
    public void Damage(CryptInt dmg, bool weak, SkillEffectCalcData effdata)
    {
        // A damage call that does not kill plays a hit reaction: state 12 for weak hits, otherwise
        // DMGTURN. A killing call plays the death motion and grants experience once; later hits on
        // a dead boss (state 5 or higher, as in DeadAction) do nothing more.
        if (Damage(dmg) == false) {
            if (weak) {
                monsterStep.ChangeState((int)EMonsterStepState.WeakDmg,effdata);
            }
            else {
                monsterStep.ChangeState((int)EMonsterStepState.Dmg,effdata);
            }
        }
        else if (state < 5)
        {
            if(monsterData.BaseType == (int)eMonsterBaseType.WV 
                || monsterData.BaseType == (int)eMonsterBaseType.BD
            ) {
                monsterStep.ChangeState((int)EMonsterStepState.Dead2,effdata);
            }
            else {
                monsterStep.ChangeState((int)EMonsterStepState.Dead1,effdata);
            }
            state = 5;

            //経験値付与
            float gotLV = (Status.Level >= 667) ? 667 : Status.Level;
            // Player level is capped at 667 before scaling, e.g. level 100 gives 50 + 20 = 70;
            // rarity 2 gives (2 + 1)² = 9, so 630 experience. The cap makes the factor at most 50
            // + 133 = 183.
            gotLV = 50 + Mathf.FloorToInt(gotLV * 0.2f);
            float gotEXP = Mathf.Pow(monsterData.Rarity + 1, 2);
            gotEXP *= gotLV;
            Status.AddExp(new CryptInt(Mathf.FloorToInt(gotEXP)));
        }
    }
    /// <summary>
    /// Returns true when HP sits at the floor after the hit, so a further hit on a defeated boss
    /// also returns true.
    /// </summary>
    public bool Damage(CryptInt dmg)
    {
        //ランキングモード修正（ボーナスゲージ削除になったので通常倍率のみ）
        float bonusRate = RankingManager.bonusRate;

        // The bar target and the HP below are both reduced by dmg times the rate.
        hp_next -= dmg.val * bonusRate;
        if (hp_next <= 0) {
            hp_next = 0;
        }

        // hp_vec is the gap between where the current drain began and the new target, so the bar
        // covers it in about one GAMETIME second: base 1000 and target 700 give 300 per second.
        // hp_base moves only when the bar arrives, so hits landing mid-drain widen the gap and
        // speed it up; the minimum of 1 keeps the speed positive.
        hp_vec = hp_base - hp_next;
        if (hp_vec < 1) {
            hp_vec = 1;
        }

        //HPを減らす
        enemyHP.val -= (int)(dmg.val * bonusRate);
        bool deadflag = false;

        //ランキング時は二桁まで削る
        if (enemyHP.val <= zerochk.val + zerodiff)
        {
            // HP is held at the floor (0 with the defaults) instead of going negative.
            enemyHP.val = zerochk.val + zerodiff;
            deadflag = true;
        }

        return deadflag;
    }

    /** 死んでいるか */
    public bool IsDead()
    {
        // Reports not dead while the model is still loading, even when HP already sits at the
        // floor.
        if (monster != null && monster.isCreate == false) {
            return false;
        }

        if (enemyHP.val <= zerochk.val + zerodiff) {
            return true;
        }

        return false;
    }

    /** 死んだモーション */
    public void DeadAction()
    {
        // Does the same death step and experience grant as a killing Damage call, and also sets
        // the camera and layer and puts the boss at its final spot, ending any entrance in
        // progress.
        if (monster.isCreate == false)
            return;

        if (state >= 5)
            return;

        if(monsterData.BaseType == (int)eMonsterBaseType.WV 
            || monsterData.BaseType == (int)eMonsterBaseType.BD
        ) {
            monsterStep.ChangeState((int)EMonsterStepState.Dead2);
        }
        else
        {
            monsterStep.ChangeState((int)EMonsterStepState.Dead1);
        }

        BattleCamera.SetTypeCamera(monsterData.BaseType);
        Util.ChangeLayer(gameObject, (int)UtilMng.ELayerNo.Battle, true);

        isSetting = true;
        this.transform.localPosition = appearPos;

        state = 5;

        //経験値付与
        float gotLV = (Status.Level >= 667) ? 667 : Status.Level;
        gotLV = 50 + Mathf.FloorToInt(gotLV * 0.2f);
        float gotEXP = Mathf.Pow(monsterData.Rarity + 1, 2);
        gotEXP *= gotLV;
        Status.AddExp(new CryptInt(Mathf.FloorToInt(gotEXP)));
    }
    /** 死んだ処理をやっているか */
    public bool IsDeadAction()
    {
        // True only after state 5's post-defeat steps have ended and Update moved to state 10.
        return state == 10;
    }


    /** 着弾エフェクトの位置を教える */
    public Transform GetHitEffectPosition()
    {
        return monster.GetMonster().GetHitEffectTransform();
    }

    /**
     * 
     */
    public void Create(int type, CryptInt lv, CryptInt basehp, bool loaded)
    {
        // BaseType from this data indexes yoffsetlist, scalelist and MonsterAppearSE, so it must
        // lie in 0 to 5.
        monsterData = MonsterTbl.Instance.GetData(type);

        //召喚処理
        GameObject obj = Instantiate(MonsterMainPrefab);
        obj.transform.parent = this.transform;

        float yoffset = yoffsetlist[monsterData.BaseType];
        obj.transform.localPosition = new Vector3(0.0f, yoffset, 0.0f);
        obj.transform.localEulerAngles = new Vector3(270f, 0.0f, 0.0f);

        //敵のみ補正有
        float scale = scalelist[monsterData.BaseType];
        obj.transform.localScale = new Vector3(scale, scale, scale);

        monster = obj.GetComponent<MonsterMain>();
        // The model finishes creating later; Update state 0 polls monster.isCreate before using
        // it.
        monster.Create(type, null);
        monster.SetAnimetorTimer((int)MonsterBase.Timer.Monster);

        //ボスのステータス
        enemyLv = lv;                   //レベルを保存
        // Both values must be stored before calcpm below reads them.
        enemyBaseHP = basehp;           //HPを設定

        //攻撃データ作成
        battleStatus = new MonsterBattleStatus();
        battleStatus.Create(monsterData);

        //モンスターステップ生成
        monsterStep = new StepController();
        monsterStep.Init(monster, battleStatus);

        //ステータス計算
        calcpm();

        //登場位置設定（初期）
        appearStartPos = EnemyMng.GetMonsterStartPosition().localPosition;

        // Flattened to local y 0 so the entrance starts at ground height whatever the marker's
        // height.
        appearStartPos.y = 0;

        //最終地点
        appearPos = this.transform.localPosition;
        // The object's placed position is kept in appearPos as the entrance end point, and the
        // object jumps back to the start.
        this.transform.localPosition = appearStartPos;
        appearMovVec = 0.0f; ;

        //登場回転情報を計算
        appearRot      = new Vector3(0, 230.0f, 0);
        // The entrance starts facing along the path from start to end and eases to a fixed yaw of
        // 230 degrees.
        appearStartRot = Quaternion.LookRotation(appearPos - appearStartPos).eulerAngles;

        isSetting = false;
        isSaveLoaded = loaded;
    }

    /**********************************************************************************/
    /*
      mehod private
     */
    /**********************************************************************************/
    /**
     * 初期化
     */
    void Awake()
    {
        state = 0;
        // zerochk is -zerodiff, giving an HP floor of -10 + 10 = 0.
        zerochk = new CryptInt(-zerodiff);
    }

    void Start()
    {

    }

    /**
     * 
     */
    void Update()
    {
        // Runs before the state switch, so the bar keeps draining in every state, including after
        // defeat.
        hpaction();

        switch (state)
        {
            case 0:
                if (monster.isCreate)
                {
                    battleStatus.AfterSettingMonster(monster.GetMonster(), monster.GetMonster());
                    Util.ChangeLayer(gameObject, (int)UtilMng.ELayerNo.Battle, true);

                    if (isSaveLoaded)
                    {
                        //セーブデータロードによる敵再生成の場合は登場演出をスキップ
                        BattleCamera.SetTypeCamera(monsterData.BaseType);
                        // Jumps straight to state 4 with the pose the entrance would end on, so no
                        // entrance motion or sound plays.
                        state = 4;
                        isSetting = true;
                        this.transform.localEulerAngles = appearRot;
                        this.transform.localPosition = appearPos;
                    }
                    else
                    {
                        //登場モーション
                        monster.ChangeMotion(1);
                        ++state;
                    }
                }
                break;
            //登場開始
            case 1:
                // Waits one second, then appearmov runs each frame and moves to state 2 once the
                // 2.8 second move ends.
                appearTime += TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
                if(appearTime >= 1.0f)
                {
                    appearmov();
                }
                break;
            //登場(ジャンプ
            case 2:
                appearTime += TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
                // After half a second the camera, boss motion and entrance sound start together.
                if (appearTime >= 0.5f)
                {
                    BattleCamera.SetTypeCamera(monsterData.BaseType);
                    //ボスモーション
                    monster.ChangeMotion(3);
                    appearTime = 0;
                    ++state;

                    //登場時SE
                    SoundManager.PlaySE(MonsterAppearSE[monsterData.BaseType],false);
                }
                break;
            //登場終了
            case 3:
                appearTime += TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
                // Two seconds after that, the boss counts as set and battle steps begin.
                if (appearTime >= 2.0f)
                {
                    isSetting = true;
                    ++state;
                }
                break;

            //床パネルを出さないステップ
            case 4:
                // State 4 loops here until Damage or DeadAction switches to state 5.
                battleStatus.Exec();
                monsterStep.Exec();
                break;

            //ステップ
            case 5:
                battleStatus.Exec();
                monsterStep.Exec();

                // After defeat the steps keep running until the death motion's steps end.
                if (monsterStep.IsStepEnd)
                {
                    state = 10;
                }

                break;
            //撃破
            case 10:

                break;
        }
    }


    /** ステータス計算 */
    private void calcpm()
    {
        /*
         * Lv実数二乗　ｘ　基礎体力　＝　最大体力
         * 数値が大きくなるのでコスト調整の部分と併せて調整
         */

        float addLvRate = (float)enemyLv.val - 1;
        // Levels above 7 rate like level 7. Example: level 3, base HP 100: rate = 2 × 0.4 + 1 =
        // 1.8, level HP = 3 × 0.7 × 100 = 210, so HP = (100 + 210) × 1.8 = 558. At level 7 or
        // higher the rate is 3.4.
        if (addLvRate >= 6) {
            addLvRate = 6;
        }

        addLvRate *= 0.4f;
        addLvRate += 1.0f;

        //ベースHP
        float baseLvHp = (float)enemyLv.val * 0.7f;
        baseLvHp = enemyBaseHP.val * baseLvHp;

        enemyHP = new CryptInt(1);
        enemyHP.cval = enemyBaseHP.cval;
        float tmp = enemyBaseHP.val + (int)baseLvHp;

        if (Status.Level == 1)
        {
            // When Status.Level is 1 the boss gets a flat 200 HP whatever its own level.
            enemyHP.val = 200;
        }
        else
        {
            enemyHP.val = (int)(tmp * addLvRate);
        }

        enemyMaxHP = new CryptInt(enemyHP.val);

        //HPバー表示の計算
        hp_base = enemyMaxHP.val;
        hp_now = hp_base;
        hp_next = hp_base;
    }


    /** HPバーのアクション */
    private void hpaction()
    {
        // The bar only moves downward; a higher target is left alone.
        if (hp_next < hp_now)
        {
            hp_now -= TimeMng.DeltaTime(TimeMng.Type.GAMETIME) * hp_vec;
            if (hp_next >= hp_now)
            {
                // On arrival the bar snaps to the target and hp_base moves there, so the next hit
                // measures its drain speed from this point.
                hp_now = hp_next;
                hp_base = hp_next;
            }
        }
    }

    /** 登場位置 */
    private void appearmov()
    {
        appearMovVec += TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
        Vector3 tmp = Easing.easeInOutQuad(appearStartPos, appearPos, 2.8f, appearMovVec);

        Vector3 tmprot = Easing.easeInOutQuad(appearStartRot, appearRot, 2.8f, appearMovVec);

        // When the move time reaches 2.8 seconds the idle motion starts and Update advances to
        // state 2.
        if (appearMovVec >= 2.8f)
        {
            //待機モーション
            monster.ChangeMotion(0);
            appearTime = 0;
            ++state;
        }

        this.transform.localEulerAngles = tmprot;
        this.transform.localPosition = tmp;
    }

    /** 死亡演出 */
    private void deadexe()
    {
        // deadtime runs eight times faster than GAMETIME, so its 0.5 and 1.0 thresholds take 1/16
        // and 1/8 of a GAMETIME second.
        deadtime += TimeMng.DeltaTime(TimeMng.Type.GAMETIME) * 8.0f;

        switch (monsterData.BaseType)
        {
            //基地なし型
            case (int)eMonsterBaseType.WV:
            case (int)eMonsterBaseType.BD:
                float base_y = 100.0f;
                // WV and BD wait until agotrn falls to y 100 or lower, then play motion 2 and
                // advance the state; the other types wait for the current motion to end, then jump
                // to state 10.
                if (agotrn.position.y <= base_y && deadtime >= 0.5f)
                {
                    deadpos = monster.transform.position;
                    deadpos.y = 100.0f;
                    //死亡モーション
                    monster.ChangeMotion(2, 3);
                    ++state;
                }
                break;
            //基地あり型
            case (int)eMonsterBaseType.WO:
            case (int)eMonsterBaseType.HR:
            case (int)eMonsterBaseType.BF:
            case (int)eMonsterBaseType.DR:
                if (monster.IsMotionEnd())
                {
                    state = 10;
                }
                break;
        }
    }

    /** 撃破スロー演出 */
    private void deadSlow()
    {
        // Once deadtime reaches 1.0, global and game time scales return to normal speed.
        if (deadtime >= 1.0f)
        {
            TimeMng.SetScale(TimeMng.Type.GLOBAL, 1.0f);
            TimeMng.SetScale(TimeMng.Type.GAMETIME, 1.0f);
        }
    }
}
