/*
 * Owns the single battle enemy: static methods forward to the one instance kept in Awake, and they
 * fall back to a default value when there is no instance. Each frame, Update first rebuilds the
 * saved enemy once the local file has loaded. It then replaces the enemy if its monster id stays
 * out of range, plays any queued damage effects, and refreshes the HP gauge and name. Damage
 * lowers the enemy's HP at once and adds ranking points, but its flash, sound and number can be
 * delayed. Saved HP values come in through the EnemyHP and EnemyMaxHP setters and are copied onto
 * the enemy only when it is built from the save.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyMng : MonoBehaviour {
    /// <summary>
    /// A queued damage display: dmg is the number to show and delay is the battle time left before
    /// it plays.
    /// </summary>
    private struct SDamageDelay {
        public int         dmg;
        public float       delay;
    }

    public static      EnemyMng                  instance          = null;
    public        GameObject                EnemyPrefab;
    public        GameObject                EnemyPosition;
    public        GameObject                EnemyStartPosition;

    /// <summary>
    /// Queue read by dmgDelayExe. It is created in Awake, so only the kept instance has one.
    /// </summary>
    private       List<SDamageDelay>        dmgDelay          = null;
    private        Enemy                   enemy             = null;
    private        DmgFlash                dmgflash          = null;
    private        int                     monsterID         = -1;

    private       int                       monsterRarity     = 0;
    private       string                    monsterName       = null;

    /// <summary>
    /// Counts consecutive Update calls during which MonsterID is out of range. Any in-range frame
    /// resets it to zero.
    /// </summary>
    private float MonsterchkTimer;

    /// <summary>
    /// Held here, not on the enemy, until _enemyMake copies them over for a loaded enemy.
    /// </summary>
    private CryptInt enemyHP;
    private CryptInt enemyMaxHp;

    private bool isLoadEnd;


    /// <summary>
    /// With no instance the getter returns 1, while GetMonsterID returns 0 in the same case.
    /// </summary>
    public static int MonsterID {
        get {
            if(instance != null){
                return instance.monsterID;
            }
            return 1;
        }
        set {
            if(instance != null){
                instance.monsterID = value;
            }
        }
    }

    public static int MonsterRarity {
        get {
            if(instance != null){
                return instance.monsterRarity;
            }
            return 0;
        }
        set {
            if(instance != null){
                instance.monsterRarity = value;
            }
        }
    }

    /// <summary>
    /// Write-only. For a save to restore HP, these must be set before load runs.
    /// </summary>
    public static CryptInt EnemyHP
    {
        set
        {
            if (instance != null)
            {
                instance.enemyHP = value;
            }
        }
    }

    public static CryptInt EnemyMaxHP
    {
        set
        {
            if (instance != null)
            {
                instance.enemyMaxHp = value;
            }
        }
    }

    ////////////////////////////////////////////////////////////////////////
    public static int GetMonsterID()
    {
        if (instance != null)
        {
            return instance.monsterID;
        }

        return 0;
    }

    // 敵HPフラッシュ.
    public static void DamageFlash() {
        if(instance != null){
            instance.dmgflash.FlashReq(0.1f, 0.08f);
        }
    }

    // 敵データ取得.
    public static Enemy GetEnemyDat() {
        if(instance != null){
            return instance.enemy;
        }
        return null;
    }

    // 敵生成.
    public static void EnemyMake(int monsterID, CryptInt lv, CryptInt basehp){
        if(instance != null){
            instance._enemyMake(monsterID, lv, basehp,false);
        }
    }

    // 敵セット完了判定.
    public static bool IsEnemySetting(){
        if(instance != null && instance.enemy != null){
            return instance.enemy.IsSetting();
        }
        return false;
    }

    // 敵ダメージ.
    public static void Damage(CryptInt dmg, float delay) {
        // The ranking points equal the raw damage value, and they are added only when an enemy
        // exists.
        if(instance != null && instance.enemy != null ){
            instance.weakDamage(dmg, delay);
            RankingManager.AddPoint(dmg.val);
        }
    }

    // スキル使用時のダメージ
    public static void Damage(SDmgData dmg, SkillEffectCalcData effdata)
    {
        if (instance != null)
        {
            instance.damage(dmg, effdata);
            RankingManager.AddPoint(dmg.Dmg.val);
        }
    }

    // 敵HP取得.
    public static bool IsEnemyDead(){
        if(instance != null){
            return instance._isEnemyDead();
        }
        return false;
    }

    // 敵死亡演出.
    public static void EnemyDeadAct(){
        if(instance != null){
            instance._enemyDeadAct();
        }
    }

    // 敵死亡演出判定
    public static bool IsEndEnemyDeadAct() {
        if(instance != null){
            return instance.enemy.IsDeadAction();
        }
        return true;
    }

    public static void EnemyDestroy()
    {
        if (instance != null)
        {
            // Clears the reference so IsEnemySetting, _isEnemyDead and setEnemyUI see no enemy
            // until the next _enemyMake.
            Destroy(instance.enemy.gameObject);
            instance.enemy = null;
        }
    }

    public static Transform GetMonsterPosition()
    {
        if (instance != null)
            return instance.EnemyPosition.transform;

        return null;
    }

    public static Transform GetMonsterStartPosition()
    {
        if (instance != null)
            return instance.EnemyStartPosition.transform;

        return null;
    }

    ////////////////////////////////////////////////////////////////////////
    void Awake () {
        // The first EnemyMng becomes the instance; any later one destroys its whole GameObject.
        // The HP fields start from Random.value * 100, which gives 0 to 100, and are replaced
        // through the setters.
        if(instance == null){
            instance = gameObject.GetComponent<EnemyMng>();
            dmgDelay = new List<SDamageDelay>();

            enemyHP = new CryptInt((int)(Random.value * 100));
            enemyMaxHp = new CryptInt((int)(Random.value * 100));
        } else {
            Destroy(gameObject);
        }
    }

    void Start () {
    }

    /// <summary>
    /// Order matters: load must build the saved enemy before Monsterchk judges its id, and queued
    /// damage runs before the UI reads HP.
    /// </summary>
    void Update () {
        load();
        Monsterchk();
        dmgDelayExe();
        setEnemyUI();
    }

    // ロード
    private void load()
    {
        // Runs at most once: isLoadEnd is set after the file finishes loading, whether or not a
        // save exists or holds a positive monster id.
        if (!isLoadEnd && LocalFileMng.FileLoaded())
        {
            if (LocalFileMng.IsFileExists())
            {
                if (MonsterID > 0)
                {
                    _enemyMake(MonsterID, Stage.EnemyLv, Stage.GetBaseHP(),true);
                    BattleCamera.SetTypeCamera( enemy.Data.BaseType );
                }
            }
            isLoadEnd = true;
        }
    }

    private void Monsterchk()
    {
        // An id below 0 or above 238 must persist for 600 calls, counted one per Update, before
        // the enemy is destroyed. Stage.enemyMakeset is then called and a new enemy is built from
        // MonsterID and the stage's level and base HP.
        if (MonsterID < 0 || MonsterID > 238)
        { 
            if (MonsterchkTimer >= 600)
            {
                Debug.Log("EnemyMng1 ------------------------------------" + MonsterID);
                EnemyDestroy();
                Stage.enemyMakeset();
                Debug.Log("EnemyMng2 ------------------------------------" + MonsterID);
                // A fresh monster: its HP comes from the stage, not from the save.
                _enemyMake(MonsterID, Stage.EnemyLv, Stage.GetBaseHP(), false);
                BattleCamera.SetTypeCamera(enemy.Data.BaseType);
                Debug.Log("EnemyMng3 ------------------------------------" + MonsterID);
                
                MonsterchkTimer = 0;
            }
            else
            {
                //不正
                MonsterchkTimer++;
            }
        }
        else
        {
            MonsterchkTimer = 0;
            //正常
        }
    }

    // 遅延ダメージの処理
    private void dmgDelayExe() {
        if(dmgDelay.Count > 0){
            // Each pass subtracts the battle delta from the entries in order and plays at most one
            // expired entry. The break skips the later entries that frame, so they lose no time.
            // For example, a delay of 0.3 with a delta of 0.1 plays on about the third frame.
            for (int i = 0; i < dmgDelay.Count; i++) {
                SDamageDelay tmp = dmgDelay[i];
                tmp.delay -= TimeMng.DeltaTime(TimeMng.Type.BATTLE);
                if(tmp.delay <= 0){
                    DamageFlash();
                    SoundManager.PlaySE("ATTACK", false);
                    BattleUI.DamageReq(tmp.dmg, false, 2);
                    dmgDelay.RemoveAt(i);
                    break;
                }
                // The list indexer returns a copy of the struct, so the reduced delay has to be
                // stored back.
                dmgDelay[i] = tmp;
            }
        }
    }

    // 敵生成
    private void _enemyMake(int monsterID, CryptInt lv, CryptInt basehp, bool loaded) {
        this.monsterID = monsterID;
        // The new enemy sits on the battle layer under EnemyPosition with zero local position and
        // rotation. It does not remove a previous enemy; Monsterchk calls EnemyDestroy first.
        GameObject obj = Instantiate(EnemyPrefab);
        obj.layer = (int)UtilMng.ELayerNo.Battle;
        obj.transform.parent = EnemyPosition.transform;
        obj.transform.localPosition = new Vector3(0,0,0);
        obj.transform.localEulerAngles = new Vector3(0, 0, 0);
        enemy = obj.GetComponent<Enemy>();
        enemy.Create(monsterID, lv, basehp,loaded);
        dmgflash = obj.GetComponent<DmgFlash>();
        dmgflash.SetMonsterID(monsterID);
        // Emptying the name makes setEnemyUI look up and show the new monster's name on its next
        // run.
        monsterName = string.Empty;

        // Only an enemy rebuilt from the save takes the stored HP; a fresh enemy keeps what Create
        // gave it.
        if (loaded)
        {
            enemy.EnemyHP = enemyHP;
            enemy.EnemyMaxHP = enemyMaxHp;
        }
    }

    // 敵HP取得.
    private bool _isEnemyDead(){
        if(enemy == null){ return false; }
        // Reports alive until loading has finished, so a battle cannot end on an enemy that has
        // not yet been restored.
        if (!isLoadEnd) { return false; }
        return enemy.IsDead();
    }

    // 敵死亡演出.
    private void _enemyDeadAct(){
        if(enemy != null){ enemy.DeadAction(); }
    }

    // 敵UI表示.
    private void setEnemyUI() {
        if(enemy == null){ return; }
        // Skips the gauge until the enemy reports it is created. The gauge fill is the current HP
        // divided by the maximum HP.
        if(!enemy.IsCreate()){ return; }

        
        // ゲージ
        float enehp = enemy.GetActHP() / enemy.GetMaxHP().val;
        GameUI.SetEnemyHP(enemy.GetHP().val, enehp);

        // 名前表示.
        if (monsterName == System.String.Empty)
        { 
            // Runs only while the name is empty, so the table lookup happens once per enemy built.
            MonsterData data = MonsterTbl.Instance.GetData(monsterID);
            monsterName = data.Name;
            GameUI.SetEnemyName(monsterName);
        }
    }

    // 敵ダメージ
    private void weakDamage(CryptInt dmg, float delay) {
        // HP drops right away. Only the flash, sound and damage number wait for the delay, and a
        // delay of zero or less plays them now.
        enemy.Damage(dmg, true, null);
        if(delay > 0){
            SDamageDelay tmp = new SDamageDelay();
            tmp.dmg = dmg.val;
            tmp.delay = delay;
            dmgDelay.Add(tmp);
        } else {
            DamageFlash();
            SoundManager.PlaySE("ATTACK", false);
            BattleUI.DamageReq(dmg.val, false, 2);
        }
    }

    // スキル使用時の攻撃ダメージ
    private void damage(SDmgData dmg, SkillEffectCalcData effdata)
    {
        // Skill damage is never delayed, and it passes true as the second DamageReq argument where
        // plain damage passes false.
        enemy.Damage(dmg.Dmg, false, effdata);
        DamageFlash();
        SoundManager.PlaySE("ATTACK", false);
        BattleUI.DamageReq(dmg.Dmg.val, true, 2);
    }


}
