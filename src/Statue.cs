/*
 * Make builds the statue: it places a monster model and a rarity pedestal under this object,
 * positions both from per-base-type and per-rarity tables, and copies a collider mesh. Start then
 * fills the save fields, reading the monster index stored by Make, so Make must run first. Each
 * frame MotionFix waits for the monster model to finish creating and then sets its idle motion
 * once.
 */
using UnityEngine;

/// <summary>
/// A prize statue: a monster model on a rarity pedestal with a collider chosen by model type and
/// rarity; pocketing it adds the monster to the player's collection.
/// </summary>
public class Statue : IMedalBase
{
    /// <summary>
    /// Indexed by rarity; daiOffset has five entries, so Make needs a Rarity from 0 to 4.
    /// </summary>
    public GameObject[] dai;
    /// <summary>
    /// Indexed by ModelType, then each entry's collision array by Rarity.
    /// </summary>
    public CollisionList[] collist;

    // モンスター
    public GameObject MonsterMainPrefab;

    public GameObject prefMonsterAcquisition;
    public GameObject prefMonsterComposition;

    //****************************

    private MonsterMain statueMonster;

    public MeshCollider meshcolli;
    private int motionState;

    //モンスター番号保存
    private int monsterIndex;

    //****************************

    // モンスターのy座標調整用
    private float[] monsterYOffset = new float[]
    {
        0.71f,
        0.00f,
        0.00f,
        0.59f,
        0.00f,
        -0.61f
    };

    // モンスターのサイズ調整用
    private float[] monsterScale = new float[]
    {
        0.3f,
        0.5f,
        0.5f,
        0.5f,
        0.5f,
        0.3f
    };

    // コリジョンの調整用
    private Vector3[][] collisionScale = new Vector3[][]
    {
        new Vector3[] {new Vector3( 0.5f, 0.55f, 0.35f)},
        new Vector3[] {new Vector3( 0.7f, 0.60f, 0.5f), new Vector3( 0.3f ,0.60f ,0.5f)},
        new Vector3[] {new Vector3( 0.7f, 0.60f, 0.5f), new Vector3( 0.6f ,0.60f ,0.6f)},
        new Vector3[] {new Vector3( 0.4f, 0.70f, 0.8f), new Vector3( 0.4f ,0.70f ,0.6f)},
        new Vector3[] {new Vector3( 0.7f, 0.50f, 0.5f), new Vector3( 0.7f ,0.50f ,0.5f)},
        new Vector3[] {new Vector3( 0.7f, 0.60f, 0.35f), new Vector3( 0.5f ,0.60f ,0.35f), new Vector3( 0.5f ,0.60f ,0.35f)}
    };

    // 台座の調整用
    private float[] daiOffset = new float[]
    {
        0.29f,
        0.49f,
        0.57f,
        0.60f,
        0.77f,
    };

    [System.Serializable]
    public class CollisionList
    {
        public GameObject[] collision;
    }

    //モンスター作成
    public void Make(int index)
    {
        // Must be called before Start, since Start saves monsterIndex as the sub-index.
        MonsterData data = MonsterTbl.Instance.GetData(index);

        // インデックス保存
        monsterIndex = index;

        //モンスターオブジェクト作成
        GameObject monster = Instantiate(MonsterMainPrefab);
        monster.transform.parent = transform;
        monster.transform.localEulerAngles = new Vector3(-90.0f, 0.0f, 180.0f);

        // y座標調整
        float offsetY = daiOffset[data.Rarity] + monsterYOffset[data.BaseType] * monsterScale[data.BaseType];
        // The pedestal height plus the scaled model offset, e.g. rarity 1 and base type 0 give
        // 0.49 + 0.71 * 0.3 = 0.703.
        monster.transform.localPosition = new Vector3(0.0f, offsetY, 0.0f);

        // サイズ調整
        float scale = monsterScale[data.BaseType];
        monster.transform.localScale = new Vector3(scale, scale, scale);

        //台作成
        GameObject obj = Instantiate(dai[data.Rarity]);
        obj.transform.parent = transform;
        obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        float scale2 = 1.0f;
        obj.transform.localScale = new Vector3(scale2, scale2, scale2);

        statueMonster = monster.GetComponent<MonsterMain>();
        // Creation may finish in a later frame, so MotionFix polls isCreate before it sets any
        // motion.
        statueMonster.Create(index, null);

        //当たり判定
        GameObject col = Instantiate<GameObject>(collist[data.ModelType].collision[data.Rarity]);
        col.transform.parent = transform;
        // Only the mesh is borrowed from the spawned collider object, which is destroyed once
        // copied.
        meshcolli.sharedMesh = col.GetComponent<MeshCollider>().sharedMesh;
        // Rows hold 1, 2, 2, 2, 2 and 3 scales, so base type 0 allows only model type 0 and only
        // base type 5 allows model type 2.
        meshcolli.transform.localScale = collisionScale[data.BaseType][data.ModelType];
        this.collider = meshcolli;

        Destroy(col);
    }

    void Start()
    {
        // セーブ用のデータ生成
        SaveType.val = (int)MedalMng.EReqType.EREQ_STATUE;
        SaveTypeIndex.val = (int)(UnityEngine.Random.value * 10000);
        SaveTypeSubIndex.val = monsterIndex;

        motionState = 0;
    }

    void Update()
    {
        ForceLost();
        MotionFix();
        ShowerMoveExe();
        PrizeMoveExe();
    }

    void FixedUpdate()
    {
        PrizeMoveFixedExe();
        MaelStromExe();
    }

    // モーション補正
    private void MotionFix()
    {
        // State 0 waits, state 1 sets the motion once, and from state 2 on nothing more happens.
        switch (motionState)
        {
            case 0:
                //モンスター作成完了を待つ
                if (statueMonster.isCreate)
                {
                    ++motionState;
                }
                break;

            case 1:
                //モンスター作成完了後待機モーション設定
                statueMonster.MotionFix("Battle_Normal", 0f);
                ++motionState;
                break;
        }
    }

    //セーブ取得
    public override void Pocket()
    {
        //モンスターを図鑑に登録
        int monsterID = statueMonster.GetMonsterID();
        MonsterStatus.ReqMonster(new CryptInt(monsterID), new CryptInt(1));
        //セーブ
        LocalFileMng.Save();
        Destroy(gameObject);
    }

    public override void SidePocket()
    {
        // Unlike Pocket, nothing is registered, no sound plays and no save is made.
        Destroy(gameObject);
    }
}
