/*
 * Runs the main battle loop as a per-frame state machine on a single scene instance. It spawns an
 * enemy, waits for it to die, runs either a fever shower or a super-jackpot shower, then advances
 * the stage and spawns the next enemy. Update first calls load, which waits for LocalFileMng to
 * finish loading and picks the starting state once, and only then dispatches on state. Static
 * accessors expose the stage, enemy level, kill count, state and shower ID, falling back to
 * defaults when no instance exists. Enemy rarity is rolled from percentage tables chosen by
 * Status.Level.
 */
using System.Collections.Generic;
using UnityEngine;

public class Stage : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake; every static member reads or writes through it.
    /// </summary>
    static private Stage instance = null;

    private enum EState {
        NONE,
        ENEMYMAKE,      //	敵生成
        BATTLESTART,    //	バトル開始
        BATTLE,         //	バトル中
        ENEMYDEAD,      //	敵撃破
        FEVER,          //	フィーバー中
        FEVERSHOWER,    //	フィーバー中のシャワー中
        SJACKPOT,       //	スーパージャックポット中
        NEXTSTAGE       //	次のステージへ
    }

    static public CryptInt StageLV {
        set {
            if(instance != null){
                instance.stage = value;
            }
        }
        get {
            // Without an instance the getter returns a fresh random value between 0 and 100 rather
            // than a stored one, and the setter does nothing. EnemyLv, EnemyCount, StageMax and
            // GetBaseHP follow the same pattern.
            return (instance == null) ? new CryptInt((int)(Random.value * 100)) : instance.stage;
        }
    }
    static public CryptInt StageMax {
        set {
            if (instance != null) {
                instance.stageMax = value;
            }
        }
        get {
            return (instance == null) ? new CryptInt((int)(Random.value * 100.0f)) : instance.stageMax;
        }
    }
    //  現在の敵のレベル
    private CryptInt enemyLv = new CryptInt(1);
    //  敵のレベル参照駅
    static public CryptInt EnemyLv {
        set {
            if (instance != null) {
                instance.enemyLv = value;
            }
        }
        get {
            return (instance == null) ? new CryptInt((int)(Random.value * 100)) : instance.enemyLv;
        }
    }
    //  倒した敵の数
    private CryptInt enemyCount;
    //  倒した敵の数プロパティ
    static public CryptInt EnemyCount {
        set {
            if (instance != null) {
                instance.enemyCount = value;
            }
        }
        get {
            return (instance == null) ? new CryptInt((int)(Random.value * 100)) : instance.enemyCount;
        }
    }
    //  各レア度が出現する確率
    private int[] monsterTbl = new int[]{ 1, 5, 49, 149, 111, 196 };
    //  レア度が上がるとベースHPが上がる
    private CryptInt[] baseHp = new CryptInt[]{ new CryptInt(200), new CryptInt(300), new CryptInt(700), new CryptInt(1100), new CryptInt(1500), new CryptInt(2000),
                                                new CryptInt(2000), new CryptInt(2000), new CryptInt(2000), new CryptInt(2000), new CryptInt(2000) };

    /// <summary>
    /// Percent chance of each rarity from 0 to 4, with the row picked by level in GetRarityRate;
    /// each row sums to 100. enemy0 always yields rarity 0, while enemy5 gives rarities 2 and 3 the
    /// highest share, 30 percent each.
    /// </summary>
    private int[] enemy0 = new int[]{ 100, 0, 0, 0, 0 };
    private int[] enemy1 = new int[]{ 50, 30, 15, 5, 0 };
    private int[] enemy2 = new int[]{ 35, 30, 20, 10, 5 };
    private int[] enemy3 = new int[]{ 25, 30, 20, 15, 10 };
    private int[] enemy4 = new int[]{ 15, 20, 30, 20, 15 };
    private int[] enemy5 = new int[]{ 10, 10, 30, 30, 20 };
    

    private EState state;           //状態
    private int sj_state;           //SJ状態
    private float sj_time;          //SJタイム
    private CryptInt stage;         //現在のステージ
    private CryptInt stageMax;      //ステージの最大数

    private bool isLoadEnd;

    //	フィーバーシャワー用ID
    private int feverShowerID;
    //	スーパージャックポット用ID
    private int sjackpotID;

	static public int State{
		set {
			if(instance != null) {
				// The int is cast to EState without a range check, so callers must pass a valid
				// member value. The getter reports NONE when no instance exists.
				instance.state = (EState)value;
			}
		}
		get{
			return (instance != null) ? (int)instance.state : (int)EState.NONE;
		}
	}

	//	フィーバーシャワー用IDアクセサメソッド
	static public int FeverShowerID {
		set {
			if(instance != null) {
				instance.feverShowerID = value;
			}
		}
		get{
			return (instance != null) ? instance.feverShowerID : -1;	//	-1はそんな値入れないだろ的な厄介払いの値
		}
	}

    //	敵素材のベースHPを取得
    static public CryptInt GetBaseHP(){
        if (instance != null) {
            MonsterData monsterData = MonsterTbl.Instance.GetData(EnemyMng.MonsterID);
            // Rarity is offset by one into baseHp, so rarity 0 gets 300, rarity 3 gets 1500, and
            // rarity 4 and above get 2000.
            return instance.baseHp[monsterData.Rarity + 1];
        }
        else {
            return new CryptInt((int)(Random.value * 100.0f));
        }
    }

    static public bool IsBattle(){
        if (instance != null) {
            // ENEMYDEAD still counts as battle while the death effect and drops play out.
            if (instance.state == EState.BATTLE || instance.state == EState.ENEMYDEAD) {
                return true;
            }
        }
        return false;
    }

    void Awake(){
        if (instance == null){
            // Only the first instance initializes the counters: stage 1 of 5, enemy level 1 and no
            // kills. A later duplicate destroys its own GameObject.
            instance = gameObject.GetComponent<Stage>();
            stage = new CryptInt(1);
            stageMax = new CryptInt(5);
            enemyLv = new CryptInt(1);
            enemyCount = new CryptInt(0);

            state = EState.NONE;
        }
        else {
            Destroy(this.gameObject);
        }
    }

    void Start(){
        SoundManager.PlayBGM("MainBGM");
        BattleSkillCalc.Init();
    }

    void Update(){

        // Runs before the switch, so on the frame loading finishes, the state it picks executes in
        // that same frame. Until then state stays NONE and nothing is dispatched.
        load();

        //  状態によって行動を変える
    	switch(state){
    	case EState.ENEMYMAKE:      enemyMake();        break;
    	case EState.BATTLESTART:    battleStart();      break;
            
        case EState.BATTLE:         battle();           break;
        case EState.ENEMYDEAD:      enemyDead();        break;
        case EState.FEVER:          fever();            break;
		case EState.FEVERSHOWER:    fevershower();      break;
        case EState.SJACKPOT:       superjackpot();     break;
        case EState.NEXTSTAGE:      nextStage();        break;
		}
	}

    //	開始したらロード
    private void load(){
        if(isLoadEnd == false && LocalFileMng.FileLoaded() == true) {
            //	ドロップがあるならその場からスタート
            if(LocalFileMng.IsFileExists() == true) {
                // With a save present, play resumes from whatever state is current. A
                // half-finished death goes back to BATTLE so it is detected again, and fever
                // states restore the fever music and UI. A super jackpot restarts at sj_state 1,
                // the one-second wait, which skips spawning the shower.
                switch(state) {
                case EState.ENEMYDEAD:
                    state = EState.BATTLE;
                    break;
                case EState.FEVER:
                    SoundManager.PlayBGM("FeverBGM");
                    GameUI.FeverMode();
                    break;
                case EState.FEVERSHOWER:
                    SoundManager.PlayBGM("FeverBGM");
                    GameUI.FeverMode();
                    break;
                case EState.SJACKPOT:
                    SoundManager.PlayBGM("FeverBGM");
                    GameUI.FeverMode();
                    sj_state = 1;
                    break;
                }
            }
            else {
                // No save means a fresh start with a new enemy.
                state = EState.ENEMYMAKE;
            }

            if (BCProfile.DatabaseRecover) {
                // Profile recovery only raises the stage and enemy level to the profile's values;
                // it never lowers them.
                if(stage.val < BCProfile.Stage.val) {
                    stage.val = BCProfile.Stage.val;
                }
                if(enemyLv.val < BCProfile.EnemyLv.val) {
                    enemyLv.val = BCProfile.EnemyLv.val;
                }
            }
            isLoadEnd = true;
        }
    }
    
    private void enemyMake(){
        MonsterData monsterData = GetRandomMonster();

        EnemyMng.EnemyMake(monsterData.ID, enemyLv, baseHp[monsterData.Rarity + 1]);

        state = EState.BATTLESTART;
    }

    static public void enemyMakeset(){
        if(instance != null) {
            MonsterData monsterData = instance.GetRandomMonster();
            // Only records the rolled monster's ID and rarity; it spawns nothing and leaves state
            // unchanged.
            EnemyMng.MonsterID = monsterData.ID;
            EnemyMng.MonsterRarity = monsterData.Rarity;
        }
    }

    private void battleStart(){
        state = EState.BATTLE;
    }

    private void battle(){
        //  敵を倒したら敵の撃破エフェクトを開始し状態変更
        if(EnemyMng.IsEnemyDead() == true){
            SoundManager.StopBGM();
            EnemyMng.EnemyDeadAct();
            state = EState.ENEMYDEAD;
        }
    }

    private void enemyDead(){
        //	ゴールド及びメダルドロップが完了しているか
        if(EnemyMng.IsEndEnemyDeadAct() == true && GimmickMng.IsGameSweep() == true) {
            SoundManager.PlayBGM("FeverBGM");
            EnemyMng.EnemyDestroy();
            GameUI.FeverMode();
            // A pending super jackpot replaces the normal fever. Only the normal path starts
            // FeverSweep here, because the jackpot path runs its own sweeps.
            if (Status.IsSuperJackpot()) {
                sj_state = 0;
                state = EState.SJACKPOT;
            }
            else {
                GimmickMng.FeverSweep();
                state = EState.FEVER;
            }
        }
    }

    private void fever(){
        if (GimmickMng.IsSweep()) {
            //	シャワー描写を行う
            Shower shower = ShowerMng.Jackpot(50);
            feverShowerID = shower.ID;
            // EnemyCount is raised only later, in nextStage, so the + 1 counts the enemy just
            // beaten. With 4 kills recorded this is the 5th, so an orb is made.
            if((EnemyCount.val + 1) % 5 == 0) {
                MedalMng.OrbMake();
            }
            state = EState.FEVERSHOWER;
        }
    }

	private void fevershower() {
		//	シャワー演出の終了判定
		if(ShowerMng.IsShowerEnd(feverShowerID)) {
			SoundManager.PlayBGM("MainBGM");
			GameUI.FeverModeEnd();
			state = EState.NEXTSTAGE;
		}
	}

    private void superjackpot(){
        // State 0 only spawns the shower. After that the machine loops 1 → 2 → 3 → 1: wait at
        // least one second of game time, check whether the shower has ended, and if not, start a
        // sweep and wait for it to finish before waiting again.
        switch(sj_state){
        case 0: //	フィーバーシャワー開始
            Shower sjackpot = ShowerMng.Jackpot(1000);
            sjackpotID = sjackpot.ID;
            sj_time = 0.0f;
            sj_state++;
            break;
        case 1:
            sj_time += TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
            if(sj_time >= 1.0f){
                sj_state++;
            }
            break;
        case 2: //	シャワー終了判定
            if(ShowerMng.IsShowerEnd(sjackpotID) == true) {
                sj_state = 0;
                // On completion the orbs are cleared and a save is started, after state has
                // already been set to NEXTSTAGE.
                Status.OrbClr();
                SoundManager.PlayBGM("MainBGM");

                GameUI.FeverModeEnd();
                state = EState.NEXTSTAGE;
                LocalFileMng.GameSaveStart();
            }
            else {
                GimmickMng.FeverSweep();
                sj_state++;
            }
            break;
        case 3:	//	クリア
            if(GimmickMng.IsSweep()){
                sj_time = 0.0f;
                sj_state = 1;
            }
            break;
        }
    }


    //  次のステージに行く
    private void nextStage(){
        //  倒した敵の数を増やす
        enemyCount.val ++;
        //  現在持っているステージを1大きく
        stage.val ++;
        //  もし最後のステージだったら
        if (stage.val > stageMax.val){
            // Passing stageMax wraps back to stage 1 and raises the enemy level. With stageMax 5,
            // stage 5 becomes 6, then 1, and enemy level 1 becomes 2.
            stage.val = 1;
            enemyLv.val ++;
        }
        //  塔のモンスター生成
        MedalMng.TowerRandomMake(0.0f);
        
        // The new level and stage are sent to Fdb after the wrap, so it receives the values the
        // next enemy will use.
        Fdb.UpdateEnemyLv(enemyLv.val);
        Fdb.UpdateStage(stage.val);

		Analytics.EnemyCount(enemyCount.val);

        state = EState.ENEMYMAKE;
    }

    //  ランダムに敵素材を取得
    private MonsterData GetRandomMonster(){
        //  ランダムにレア度を取得
        int rare = this.GetRairtyRandom();
        List<int> rarityMonsters = MonsterTbl.Instance.GetRarityList(rare);

        // Monsters with BaseType 0, 3 or 4 are left out. At least one must remain, because
        // Random.Range(0, 0) returns 0 and indexing the empty list then throws.
        List<MonsterData> canUseMonster = new List<MonsterData>();
        for (int i = 0; i < rarityMonsters.Count; ++i) {
            int id = rarityMonsters[i];
            var data = MonsterTbl.Instance.GetData(id);
            if (data.BaseType == 0 || data.BaseType == 3 || data.BaseType == 4) {
                continue;
            }
            canUseMonster.Add(data);
        }


        //  素材の中からランダムに
        int rnd = Random.Range(0, canUseMonster.Count);
        
        //  取得した素材を返す
        MonsterData returnMonsterData = canUseMonster[rnd];
        return returnMonsterData;
    }

    //  各レア度が出現する確率に従ってランダムに取得
    private int GetRairtyRandom(){
        //  ランダム値取得
        float rnd = Random.Range(0.0f, 100.0f);

        //  取得レア度参照
        int rare = 0;
        //  レア度判定の現在値
        float nowRateTotal = 0f;

        //  レア度の数だけ繰り返す
        for (int i = 0; i<5; i++){
            //  確率を見る
            float rarityRate = GetRarityRate(i);

            //  総レア率を更新する
            nowRateTotal += rarityRate;
            
            //  レア度が出現しない場合
            if (rarityRate == 0f){
                //  次のレア度へ
                continue;
            }

            //  ランダム値が累計確率以下ならループ終了
            if (rnd <= nowRateTotal) {
                // Example with enemy1 and a roll of 62: the running total is 50 after rarity 0 and
                // 80 after rarity 1, so rarity 1 is chosen.
                rare = i;
                break;
            }
        }

        //	敵が出現するレアリティを返す
        return rare;
    }

    //  敵素材のレア度の出現確率を取得
    private float GetRarityRate(int rarity){
        //	レベルによってレアリティを変更する
        int range = Status.Level/100;

        int[] enemy = new int[5];
        if(range >= 4){
            range = 4;
        }

        // range is Status.Level / 100, capped at 4. Levels up to 15 use enemy0 and 16 to 99 use
        // enemy1; each further hundred moves one table on, and 400 and above all use enemy5.
        switch(range){
        case 0:
            if(Status.Level <= 15){
                enemy = enemy0;
            }
            else{
                enemy = enemy1;
            }
            break;
        case 1:
            enemy = enemy2;
            break;
        case 2:
            enemy = enemy3;
            break;
        case 3:
            enemy = enemy4;
            break;
        case 4:
            enemy = enemy5;
            break;
        }

        // The tables already hold whole numbers, so rounding leaves the value unchanged and it is
        // returned as a float percentage.
        return Mathf.RoundToInt(enemy[rarity]);
    }
};
