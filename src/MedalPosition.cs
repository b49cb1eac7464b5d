/*
 * Sets up the starting medal field once. Each frame, Update waits until LocalFileMng reports that
 * the file load has finished. Then, only when no saved file exists, Make spawns one small and one
 * large bonus tower at two different random offsets, plus an xnum by ynum grid of medals, all
 * parented under MedalMng's medal parent. isLoaded is set after the first finished load, so the
 * check never runs again, even when a save exists and nothing is spawned.
 */
using UnityEngine;
using System.Collections.Generic;

public class MedalPosition : MonoBehaviour
{
    public GameObject medalprefab;

    //******************************
    //初手ボーナスメダル
    //******************************
    public GameObject medalTowerLargePrefab;

    public GameObject medalTowerSmallPrefab;
    //******************************

    public int xnum;
    public int ynum;

    /// <summary>
    /// メダル生成済みフラグ
    /// </summary>
    private bool isLoaded = false;

    void Start()
    {
    }

    void Update()
    {
        //生成し終わっていれば処理をしない
        if (isLoaded)
        {
            return;
        }

        //ファイルがロードされていればメダルを作る
        if (LocalFileMng.FileLoaded())
        {
            // When a saved file exists nothing is spawned here, but isLoaded is still set below,
            // so Make can never run later in this object's life.
            if (LocalFileMng.IsFileExists() == true)
            {
            }
            else
            {
                Make();
            }

            isLoaded = true;
        }
    }

    //******************************
    //初手ボーナスメダル
    //******************************
    //生成するオフセットテーブル
    private readonly Vector3[] m_MedalTowerOffsetTable = new Vector3[] {
        new Vector3(0.0f, 0.0f, 2.0f),
        new Vector3(0.5f, 0.0f, 1.0f),
        new Vector3(0.5f, 0.0f, 3.0f),
        new Vector3(1.0f, 0.0f, 2.0f),
        new Vector3(1.5f, 0.0f, 1.0f),
        new Vector3(1.5f, 0.0f, 3.0f),
        new Vector3(2.0f, 0.0f, 2.0f),
        new Vector3(2.5f, 0.0f, 1.0f),
        new Vector3(2.5f, 0.0f, 3.0f),
        new Vector3(3.0f, 0.0f, 2.0f),
    };

    //タワー生成処理
    private MedalTower CreateMedalTower(MedalTower.TowerType type)
    {
        // output stays null for any type value other than Small or Large.
        MedalTower output = null;

        switch(type)
        {
            case MedalTower.TowerType.Small:
                output = Instantiate(medalTowerSmallPrefab, Vector3.zero, Quaternion.identity).GetComponent<MedalTower>();
                break;

            case MedalTower.TowerType.Large:
                output = Instantiate(medalTowerLargePrefab, Vector3.zero, Quaternion.identity).GetComponent<MedalTower>();
                break;
        }

        return output;
    }

    //メダルタワー生成処理
    private void MakeTower()
    {
        // If either prefab is unassigned, no tower is made at all.
        if(medalTowerSmallPrefab == null || medalTowerLargePrefab == null)
        {
            return;
        }
        
        MedalTower medalTower = null;
        Vector3 makePos = new Vector3();
        int num = -1;

        //小
        if (medalTowerSmallPrefab != null)
        {
            // Picks one of the 10 offset slots for the small tower. The index is kept in num so
            // the large tower can avoid that slot.
            num = Random.Range(0, m_MedalTowerOffsetTable.Length);
            medalTower = CreateMedalTower(MedalTower.TowerType.Small);
            makePos = transform.position + m_MedalTowerOffsetTable[num];
            // Y is forced to 0, so the tower's height ignores this object's height. It is then
            // lowered 0.5 before Rise(1f) is called.
            makePos.y = 0;
            medalTower.transform.position = makePos;
            medalTower.transform.position += new Vector3(0, -0.5f, 0);
            medalTower.Rise(1f);
            medalTower.transform.parent = MedalMng.GetMedalParent();
        }

        //大
        if (medalTowerLargePrefab)
        {
            //大はNumと同じ場所に出ないようにする
            var pos = new List<int>();
            // Collects every slot index except the small tower's. For example, if the small tower
            // took slot 3, pos holds 0, 1, 2 and 4 through 9.
            for (int i = 0; i < m_MedalTowerOffsetTable.Length; i++)
            {
                if(i != num)
                {
                    pos.Add(i);
                }
            }

            //座標を決める
            num = Random.Range(0, pos.Count);

            medalTower = CreateMedalTower(MedalTower.TowerType.Large);
            // num was an index into pos and is now mapped back to a real table slot, so the large
            // tower never shares the small tower's offset.
            num = pos[num];
            makePos = transform.position + m_MedalTowerOffsetTable[num];
            makePos.y = 0;
            medalTower.transform.position = makePos;
            // The large tower starts 1.0 below ground and gets Rise(2f), against 0.5 and Rise(1f)
            // for the small one.
            medalTower.transform.position += new Vector3(0, -1.0f, 0);
            medalTower.Rise(2f);
            medalTower.transform.parent = MedalMng.GetMedalParent();
        }
    }
    //******************************

    void Make()
    {
        //******************************
        //初手ボーナスメダル
        MakeTower();
        //******************************

        //通常ステージメダル作成
        for (int j = 0; j < ynum; j++)
        {
            for (int i = 0; i < xnum; i++)
            {
                // Medals are spaced one unit apart at this object's height. For example, xnum 3
                // and ynum 2 give six medals covering x to x+2 and z to z+1.
                Vector3 pos = new Vector3(transform.position.x + i, transform.position.y, transform.position.z + j);
                GameObject medal = Instantiate(medalprefab, pos, transform.rotation);
                Transform parent = MedalMng.GetMedalParent();
                medal.transform.parent = parent;
            }
        }
    }

}
