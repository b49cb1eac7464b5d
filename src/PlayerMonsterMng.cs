/*
 * Holds and runs the player's summoned attack monsters as a scene singleton. Callers queue strong
 * requests with Call or weak ones with WeakCall, both limited to owned monsters. Each frame, when
 * the enemy is set and alive and no summon is active, chkMonsterReq turns one request into a
 * summon: the front strong request, or else the first weak request batched with up to four more
 * for the same monster. monsterCtl waits a second for the model, places it, then runs its steps;
 * on the attack flag it applies damage and removes the used requests, and when the steps end it
 * destroys the summon so the next request can start. The static accessors return fresh empty
 * objects when there is no instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerMonsterMng : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static PlayerMonsterMng instance;

    /** prefab monster */
    public GameObject MonsterMainPrefab;

    /** queue data */
    public struct ReqData
    {
        public CryptInt reqMonster;
        public int reqSlot;
    }

    /** queue */
    private Queue<ReqData> reqPool;
    private List<ReqData>  reqWeakPool;
    private ReqData        atkReqData;
    /// <summary>
    /// With no instance the getter returns a new empty queue, so changes to it are lost.
    /// </summary>
    public static Queue<ReqData> ReqPool
    {
        get
        {
            if (instance != null)
                return instance.reqPool;
            else
                return new Queue<ReqData>();
        }
        set
        {
            if (instance != null)
                instance.reqPool = value;
        }
    }
    public static List<ReqData> ReqWeakPool
    {
        get
        {
            if (instance != null)
                return instance.reqWeakPool;
            else
                return new List<ReqData>();
        }
        set
        {
            if (instance != null)
                instance.reqWeakPool = value;
        }
    }

    /// <summary>
    /// While non-null, no new summon starts.
    /// </summary>
    private MonsterMain       activeMonster;
    private MonsterData       activeData;
    private MonsterBattleStatus battleStatus;
    private MonsterStatus.SInfo activeStatusInfo;
    private StepController    monsterStep;
    /// <summary>
    /// 0 idle, 1 waiting for the model, 2 running a strong attack, 12 running a weak attack.
    /// </summary>
    private int               monsterstate;
    private float             monsterTime;
    /// <summary>
    /// Set once the current summon's requests have been removed, so they are removed only once per
    /// summon.
    /// </summary>
    private bool              reqDeleteFlag;
    /// <summary>
    /// 1 for a strong request, 0 for a weak batch.
    /// </summary>
    private int               atkType;
    /// <summary>
    /// Number of weak requests merged into the current summon, from 1 to weakAtkCountMax.
    /// </summary>
    private int               weakAtkCount;
    /// <summary>
    /// Caps how many weak requests for one monster merge into a single summon.
    /// </summary>
    private int               weakAtkCountMax = 5;

    public static MonsterBattleStatus BattleStatus
    {
        get
        {
            if (instance != null)
                return instance.battleStatus;
            else
                return new MonsterBattleStatus();
        }
        set
        {
            if (instance != null)
                instance.battleStatus = value;
        }
    }
    public static MonsterData ActiveMonsterData
    {
        get
        {
            if (instance != null)
                return instance.activeData;
            else
                return new MonsterData();
        }
    }
    public static MonsterStatus.SInfo ActiveMonsterStatusInfo
    {
        get
        {
            if (instance != null)
                return instance.activeStatusInfo;
            else
                return new MonsterStatus.SInfo(0, 0);
        }
    }

    public static MonsterMain ActiveMonster
    {
        get
        {
            if(instance != null)
                return instance.activeMonster;
            return null;
        }
    }

    /// <summary>
    /// Ignored when no manager exists.
    /// </summary>
    public static void Call(CryptInt id, int slot)
    {
        if (instance == null)
            return;

        instance._call(id, slot);
    }
    public static void WeakCall(CryptInt id, int slot)
    {
        if (instance == null)
            return;

        instance._weakCall(id, slot);
    }
    public static void Del()
    {
        if (instance == null)
            return;

        instance._del();
    }

    /**********************************************************************************/
    /*
      mehod private
     */
    /**********************************************************************************/
    /** Awake */
    void Awake()
    {
        if (instance == null)
        {
            // Pools are created only here, so requests queued before this Awake have nowhere to go
            // and are dropped by Call and WeakCall.
            instance = this.gameObject.GetComponent<PlayerMonsterMng>();
            reqPool = new Queue<ReqData>();
            reqWeakPool = new List<ReqData>();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /** Start */
    void Start()
    {
        monsterstate    = 0;
        monsterTime     = 0.0f;
        activeMonster   = null;
        monsterStep     = null;
        // Start clears the active summon fields; the pools created in Awake stay as they are.
        battleStatus    = null;
    }

    /** Update */
    void Update()
    {
        //要請チェック
        chkMonsterReq();

        //モンスター制御
        monsterCtl();
    }

    /** 要請出し */
    public void _call(CryptInt id, int slot)
    {
        // Requests for monsters the player does not have are ignored, and beyond 10 queued
        // requests new ones are dropped silently.
        if (MonsterStatus.IsGetMonster(id) == false)
            return;

        ReqData reqdata = new ReqData();
        reqdata.reqMonster = id;
        reqdata.reqSlot    = slot;
        if (reqPool.Count < 10) {
            reqPool.Enqueue(reqdata);
        }
    }

    /** 弱攻撃の要請出し */
    public void _weakCall(CryptInt id, int slot)
    {
        if (MonsterStatus.IsGetMonster(id) == false)
            return;

        ReqData reqdata = new ReqData();
        reqdata.reqMonster = id;
        reqdata.reqSlot = slot;
        // The weak pool holds at most 40 requests; extras are dropped.
        if (reqWeakPool.Count < 40) {
            reqWeakPool.Add(reqdata);
        }
    }

    /** 要請チェック */
    private void chkMonsterReq() 
    {
        // No summon starts before the enemy is set or after it is dead; requests wait in the
        // pools.
        if (EnemyMng.IsEnemySetting() == false)
            return;

        if (EnemyMng.IsEnemyDead())
            return;

        //他のモンスターが出ている場合はスルー
        if (activeMonster != null)
            return;

        //要請がない場合はスルー
        if (reqPool.Count == 0 && reqWeakPool.Count == 0)
            return;

        if (reqPool.Count > 0) {
            //プールにデータがあれば要請取り出して生成
            ReqData req = reqPool.Peek();
            atkReqData = req;
            monsterMake(req.reqMonster, 1);
        } else if (reqWeakPool.Count > 0) {
            //溜まっていれば、その生成
            int count = 0;
            // Returns the oldest weak request and, in count, how many requests for the same
            // monster to merge, at most 5.
            ReqData req = getWeakAtk(ref count);
            atkReqData = req;
            weakAtkCount = count;
            monsterMake(req.reqMonster, 0);
        }
    }

    /**  モンスター生成 */
    private void monsterMake(CryptInt id, int atk)
    {   
        //すでに召喚している場合
        if(activeMonster  != null)
        {
            // Guard against a second summon while one is active.
            Debug.LogError("monster make Error --------------------------------------------");
            return;
        }

        Debug.Log("monster make : " + id);

        atkType = atk;

        //召喚処理
        GameObject obj = Instantiate( MonsterMainPrefab );
        obj.transform.parent        = this.transform;
        // Spawned high up until monsterCtl moves it into place once the model is ready.
        obj.transform.localPosition = new Vector3(0.0f, 1000.0f, 0.0f);
        obj.transform.localEulerAngles = new Vector3(270f, 0.0f, 50.0f);

        activeMonster = obj.GetComponent<MonsterMain>();
        activeMonster.Create(id.val, null);
        activeMonster.SetAnimetorTimer((int)MonsterBase.Timer.Monster);

        monsterTime = 0.0f;
        monsterstate = 1;

        //データ生成
        activeData = MonsterTbl.Instance.GetData(activeMonster.GetMonsterID());
 
        //最大レベルパワー
        activeStatusInfo = 
            MonsterStatus.GetMonsterInfo(new CryptInt(activeMonster.GetMonsterID()));

        //攻撃データ生成
        battleStatus = new MonsterBattleStatus();
        battleStatus.Create(activeData);
        battleStatus.SetPlayerMonster();

        //モンスターステップ生成
        monsterStep = new StepController();
        monsterStep.Init(activeMonster, battleStatus);
        // Links the summon's steps with the boss's steps so BattleSkillCalc can work between them.
        BattleSkillCalc.SetStepController(monsterStep, EnemyMng.GetEnemyDat().MonsterStep);
        BattleSkillCalc.SetSkillData(battleStatus.GetNowAtkData());

        reqDeleteFlag = false;
    }

    /** モンスター制御 */
    private void monsterCtl()
    {
        switch (monsterstate)
        {
            case 1:
                monsterTime += TimeMng.DeltaTime(TimeMng.Type.BATTLE);
                // Waits at least one second of battle time and for the model to finish creating.
                if (monsterTime >= 1.0f && activeMonster.isCreate)
                {
                    battleStatus.AfterSettingMonster(
                        activeMonster.GetMonster(),
                        EnemyMng.GetEnemyDat().GetMonsterMain().GetMonster());

                    Util.ChangeLayer(activeMonster.gameObject, (int)UtilMng.ELayerNo.Battle, true);

                    //座標指定
                    var monsterbaseData = MonsterTbl.Instance.GetBaseData(activeMonster.GetMonsterID());
                    // Placed at half the monster's BaseY with double scale.
                    activeMonster.transform.localPosition = new Vector3(0, monsterbaseData.BaseY / 2f, 0);
                    activeMonster.transform.localScale = new Vector3(2f, 2f, 2f);

                    if (atkType == 0)
                    {
                        //弱攻撃
                        monsterstate = 12;
                        monsterStep.ChangeState((int)EMonsterStepState.WeakAtk);
                    }
                    else
                    {
                        //スキル名表示
                        GameUI.ShowSkillName(monsterStep.Skill.Name);

                        //モンスターのアクション開始
                        monsterstate++;
                        // Step state is the attack's AtkCondNo plus one.
                        monsterStep.ChangeState(battleStatus.GetNowAtkData().AtkCondNo + 1);
                    }
                }
                break;
            case 2:
                battleStatus.Exec();
                monsterStep.Exec();

                if (monsterStep.ChkOneTimeFlag(EStepOTFlag.Atk))
                {
                    //スキル攻撃計算
                    BattleSkillCalc.SkillCalcMain();

                    if (reqDeleteFlag == false) {
                        // Removes the front request, which is the one peeked in chkMonsterReq,
                        // since new requests join at the back.
                        Analytics.MonsterAttack(reqPool.Dequeue().reqSlot);
                        reqDeleteFlag = true;
                    }
                }

                //ステップの終了
                if (monsterStep.IsStepEnd)
                {
                    // Clearing the summon and returning to state 0 lets chkMonsterReq start the
                    // next request on a later frame.
                    Destroy(activeMonster.gameObject);
                    activeMonster = null;

                    monsterStep = null;
                    battleStatus = null;

                    monsterstate = 0;
                }
                break;

            case 12:
                battleStatus.Exec();
                monsterStep.Exec();

                if (monsterStep.ChkOneTimeFlag(EStepOTFlag.Atk))
                {
                    //弱攻撃計算
                    int dmgorg = (int)battleStatus.NowStatusData.WeakAtkBase;

                    for (int i = 0; i < weakAtkCount; i++) {
                        EnemyMng.Damage(
                            new CryptInt(dmgorg), 
                            (i * 0.2f));
                    }
                    
                    if (reqDeleteFlag == false)
                    {
                        // Removes as many weak requests for this monster as were merged.
                        delWeakAtk(activeMonster.GetMonsterID(), weakAtkCount);
                        Analytics.WeakAttack(atkReqData.reqSlot);
                        reqDeleteFlag = true;
                    }
                }

                //ステップの終了
                if (monsterStep.IsStepEnd)
                {
                    Destroy(activeMonster.gameObject);
                    activeMonster = null;

                    monsterStep = null;
                    battleStatus = null;

                    monsterstate = 0;
                }
                break;
        }
    }

    /** 弱攻撃の取り出し */
    private ReqData getWeakAtk(ref int count)
    {
        // The first entry is always the one returned; count also counts later entries with the
        // same id, e.g. ids [A, B, A, A] give A with count 3, and seven A entries give count 5.
        count = 1;
        ReqData reqdata = reqWeakPool[0];
        for (int i = 1; i < reqWeakPool.Count; i++)
        {
            if (reqdata.reqMonster.val == reqWeakPool[i].reqMonster.val)
            {
                count += 1;
                if (count >= weakAtkCountMax) {
                    break;
                }
            }
        }
        return reqdata;
    }

    /** 弱攻撃の削除 */
    private void delWeakAtk(int monsterid, int count)
    {
        // Each pass scans from the start and removes the earliest match, repeating until count
        // entries are gone or none match: [A, B, A, A] with count 3 leaves [B].
        int i = 0;
        int n = 0;
        bool retry = true;
        while (retry)
        {
            retry = false;
            for (i = 0; i < reqWeakPool.Count; i++) {
                if (monsterid == reqWeakPool[i].reqMonster.val) {
                    reqWeakPool.RemoveAt(i);
                    n += 1;
                    if (n < count) {
                        retry = true;
                    }
                    break;
                }
            }
        }
    }

    /** 召喚モンスター削除 */
    private void _del()
    {
        // Only a strong summon whose request is still queued (its attack not yet made) takes it
        // out of reqPool; a weak summon leaves the strong requests alone.
        if (activeMonster != null) {
            Destroy(activeMonster.gameObject);
            activeMonster = null;
            // Going back to state 0 lets the next request start.
            monsterstate = 0;
            if (atkType == 1 && reqDeleteFlag == false) {
                reqPool.Dequeue();
            }
        }
    }
}
