/*
 * Builds a monster's model from its table entry and then serves bone lookups and rendering changes
 * for that model. Create stores the table ID and starts a coroutine. The coroutine loads the
 * animator controller for the monster's base type and only then builds the model, either from a
 * given prefab or from an asset-bundle path made by GetAssetPath. Once m_Model exists, the lookup
 * methods search it for named bones, and the shader and effect methods walk its hierarchy. Each
 * frame, LateUpdate uses m_MonsterType to read the base type from MonsterTbl, picks head bones for
 * it and rotates them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster : AnimCharacter
{
    public bool Deform;

    /// <summary>
    /// Optional per-model prefab names. When a model number indexes into this array, GetAssetPath
    /// uses that entry instead of the type directory and number.
    /// </summary>
    public string[] PrefabName;

	///======================================================///
	/// モンスター生成
	///======================================================///

    // プレハブのパスを取得
    public static string GetAssetPath(string[] prefab_name, int base_type, int model_no)
    {
        // Example with prefab_name {"a","b"} and model_no 1: the path is "Monster/b.asb". Example
        // with prefab_name null, base_type 2 and model_no 5: m_TypeDirName[2] is "hr" and {0:00}
        // pads to two digits, giving "Monster/hr05.asb". A model_no of 123 stays "123".
        string path = "Monster/";
        if (prefab_name != null && model_no < prefab_name.Length)
        {
            path += prefab_name[model_no];
        }
        else
        {
            path += m_TypeDirName[base_type] + string.Format("{0:00}", model_no);
        }
        path += ".asb";
        return path;
    }

    /// <summary>
    /// Table ID passed to Create. GetHead looks it up in MonsterTbl on every call to choose the
    /// head bones.
    /// </summary>
    private int m_MonsterType;

    // ---------------------------------------------------------------- //
    // パーツ取得
    // ---------------------------------------------------------------- //

    // オーラ肩
    private Transform m_AMKata;
    // オーラ顎
    private Transform m_Ago;

    // ---------------------------------------------------------------- //
    // 非同期読み込み
    // ---------------------------------------------------------------- //

    // 非同期読み込み用変数
    public bool isEquipLoadExec
    {
        get { return m_IsEquipLoadExec;}
    }
    private bool m_IsEquipLoadExec = false;
    private int[] m_AnimLoadID;
    private ArrayList m_EquipLoadID;

    void OnDestroy()
    {
    }

    public void Create( int Type, string[] AnimName)
    {
        m_MonsterType = Type;
        // Create returns at once. The animator controller and the model only arrive on later
        // frames, after the coroutine's loads finish.
        StartCoroutine(UseAnimSetting(Type, AnimName));
    }

    // アニメーションセッティング
	private IEnumerator UseAnimSetting(int Type, string[] AnimName, GameObject prefab = null)
    {
        m_AnimLoadID = new int[AnimName.Length];

        // テーブルからモンスターデータ取得
        MonsterData data = MonsterTbl.Instance.GetData(Type);

        // アニメーション名設定
        AnimNameList = AnimName;
        // One empty clip slot is allocated per animation name.
        AnimList = new AnimationClip[AnimName.Length];

        // 読み込みパス設定
        string path = string.Empty;

        // ミキシング用AnimatorController
        AnimCtlName = "Motion/" + m_MotionName[data.BaseType];

        // The controller name comes from the base type's entry in m_MotionName. For example,
        // BaseType 3 gives "Motion/monster_bd", plus ".asb", passed through
        // AssetBundleMgr.CreateURL.
        int animctlID = FileLoadMgr.LoadReq(AssetBundleMgr.CreateURL(AnimCtlName + ".asb"), FileLoadMgr.eType.Asb);
        // Polls once per frame until the load manager returns a non-null asset. Building the model
        // waits for this loop to end.
        while(FileLoadMgr.GetAssetBundle(animctlID) == null){
            yield return null;
        }
		RuntimeAnim = FileLoadMgr.GetAssetBundle(animctlID) as RuntimeAnimatorController;

        // The model is built only after RuntimeAnim is assigned. A given prefab is used directly;
        // otherwise the GetAssetPath result is loaded in a further coroutine.
        if(null != prefab){
            CraeteModelFromPrefab(prefab);
        }else{
            path = GetAssetPath(PrefabName, data.BaseType, data.ModelNo);
            StartCoroutine(CreateModelFromStreamingAsset(path));
        }
	}

    // プレハブからの作成
    public void Create(int Type, GameObject prefab, string[] AnimName)
    {
        // Without a prefab, this falls back to the full asset-bundle path of the other overload.
        if(null == prefab){
            Create(Type, AnimName);
            return;
        }

        m_MonsterType = Type;

        // With a prefab, the model is built at once and UseAnimSetting does not run. This path
        // therefore sets no animator controller and no animation names.
        CraeteModelFromPrefab(prefab);
    }

    // モデルビューア専用処理
    public void CreateForViewer(int Type, GameObject prefab, string[] AnimName)
    {
        if(null == prefab){
            Create(Type, AnimName);
            return;
        }

        m_MonsterType = Type;

        // Unlike the prefab overload of Create, this path still loads the animator controller
        // first. It builds the model from the prefab only after that load completes.
        StartCoroutine(UseAnimSetting(Type, AnimName, prefab));
    }

    // ---------------------------------------------------------------- //
    // パーツ取得
    // ---------------------------------------------------------------- //

    // キャラクター頭上エフェクト表示位置
    public Transform GetCharacterAttachTransform()
    {
        // Searched again on every call; the result is not cached.
        GameObject obj = CommonFunc.SearchChild(m_Model, "AT_Null ");
        if(obj != null){
            return obj.transform;
        }
        return null;
    }

    // ヒットエフェクト表示位置
    public Transform GetHitEffectTransform()
    {
        // Bone names are tried in order and the first match wins. Nothing is cached, so each call
        // repeats the search.
        GameObject obj = CommonFunc.SearchChild(m_Model, "atama ");
        if(obj != null){
            return obj.transform;
        }

        obj = CommonFunc.SearchChild(m_Model, "atama_A ");
        if(obj != null){
            return obj.transform;
        }

        obj = CommonFunc.SearchChild(m_Model, "atama_B ");
        if(obj != null){
            return obj.transform;
        }

        return null;
    }

    // オーラ顎ボーン取得
    public Transform GetAgoTransform()
    {
        // The first bone found is cached in m_Ago and returned on later calls without searching. A
        // miss is not cached, so the next call searches again.
        if(m_Ago != null){
            return m_Ago;
        }

        GameObject obj = CommonFunc.SearchChild(m_Model, "ago ");
        if(obj != null){
            m_Ago = obj.transform;
            return obj.transform;
        }

        obj = CommonFunc.SearchChild(m_Model, "ago_A ");
        if(obj != null){
            m_Ago = obj.transform;
            return obj.transform;
        }

        obj = CommonFunc.SearchChild(m_Model, "ago_B ");
        if(obj != null){
            m_Ago = obj.transform;
            return obj.transform;
        }

        return null;
    }
    
    // オーラ用の頭ボーン取得
    public Transform GetAMAtama()
    {
        // Searched on every call, unlike GetAMKata, which caches its result.
        GameObject obj = CommonFunc.SearchChild(m_Model, "AM_atama ");
        if(obj != null){
            return obj.transform;
        }
        return null;
    }

    // オーラ用の肩ボーン取得
    public Transform GetAMKata()
    {
        // Cached like m_Ago: a found bone is kept, and a miss is searched again on the next call.
        if(m_AMKata != null){
            return m_AMKata;
        }

        GameObject obj = CommonFunc.SearchChild(m_Model, "AM_kata ");
        if(obj != null){
            m_AMKata = obj.transform;
            return obj.transform;
        }
        return null;
    }

    // 目パチコンポーネントを取得
    public DeformEye GetDeformEye()
    {
        if(null == m_Model){
            return null;
        }

        // Returns the first DeformEye on the model root or anywhere beneath it.
        return m_Model.GetComponentInChildren<DeformEye>();
    }

    // ---------------------------------------------------------------- //
    // 装備
    // ---------------------------------------------------------------- //

    // 武器モデル作成
    public void CreateEquip(int ItemID)
    {
		if(ItemID < 0){
            return;
		}
    }

    // シェーダー変更
    public void ReplaceRendererShader( Transform trs, string[] replace_shader_list, Shader dst_shader )
    {
        // A null trs means start from the model root. With no model, nothing changes.
        if(null == trs){
            if(null == m_Model){
                return;
            }
            trs = m_Model.transform;
        }

        // Only children of trs are visited, so a Renderer on trs itself keeps its shaders. Each
        // child is handled before its own subtree.
        foreach(Transform child in trs){
            ReplaceRendererShaderCore( child.GetComponent<Renderer>(), replace_shader_list, dst_shader );

            if(child.childCount != 0){
                ReplaceRendererShader(child, replace_shader_list, dst_shader );
            }
        }
    }

    // シェーダー変更本体
    private void ReplaceRendererShaderCore( Renderer rd, string[] shader_list, Shader shader )
    {
        // Children without a Renderer are skipped.
        if(null == rd){
            return;
        }

        // リストに載っているシェーダーのものは変更
        foreach(Material mat in rd.materials){
            // Materials with no shader are skipped, so a null shader never reaches the name
            // comparison.
            if(null == mat.shader){
                continue;
            }

            string shader_name = mat.shader.name;
            // Shader names must match a listed name exactly. Matching materials receive the new
            // shader; all others keep theirs.
            foreach(string dst in shader_list){
                if(dst.Equals(shader_name)){
                    // 変更対象であれば変更
                    mat.shader = shader;
                }
            }
        }
    }

    // エフェクトをすべて無効化
    public void DisableEffect( Transform trs )
    {
        // Same root rule as ReplaceRendererShader: a null trs means the model root, and with no
        // model nothing happens.
        if(null == trs){
            if(null == m_Model){
                return;
            }
            trs = m_Model.transform;
        }

        foreach(Transform child in trs){
            ParticleRenderer pr = child.GetComponent<ParticleRenderer>();
            if(pr != null){
                // Only the ParticleRenderer component is destroyed. The child GameObject and its
                // other components remain.
                Destroy(pr);
            }
            if(child.childCount != 0){
                DisableEffect(child);
            }
        }
    }

    // ---------------------------------------------------------------- //

    public void LateUpdate()
    {
        // 顔の向き変更
        Transform[] head = GetHead();
        // GetHead returns null when there is no model or when the base type has no case. In that
        // case no head rotation runs this frame.
        if(head != null){
            HeadRotExec(head);
        }
    }

    public Transform[] GetHead()
    {
        Transform[] trs = null;

        if(null == m_Model){
            return null;
        }

        // The base type is re-read from the table on every call. A base type with no case, such as
        // 6 to 11, leaves trs null.
        switch(MonsterTbl.Instance.GetData(m_MonsterType).BaseType){
          case 1: // 鳥系
          case 4: // 爆弾系
            // Only the golem, draco and bone cases set m_HeadRotType. Base types 0, 1 and 4 leave
            // it at whatever value it already holds.
            trs = new Transform[1];
            // Transform.Find returns null when a path is missing, so entries in the returned array
            // can be null.
            trs[0] = m_Model.transform.Find("T/hara/mune/kubi");
            break;
          case 0: // 剣系
            trs = new Transform[2];
            trs[0] = m_Model.transform.Find("T/mune/kubi_01");
            trs[1] = m_Model.transform.Find("T/mune/kubi_01/kubi_02");
            break;
          case 2: // ゴーレム系
            trs = new Transform[3];
            trs[0] = m_Model.transform.Find("T/koshi/mune/kubi_01");
            trs[1] = m_Model.transform.Find("T/koshi/mune/kubi_01/kubi_02");
            trs[2] = m_Model.transform.Find("T/koshi/mune/kubi_01/kubi_02/atama");
            m_HeadRotType = eHeadRotType.RotX;
            break;
          case 5: // ドラコ系
            trs = new Transform[2];
            trs[0] = m_Model.transform.Find("T/mune_01/mune_02/kubi_01/kubi_02/kubi_03");
            trs[1] = m_Model.transform.Find("T/mune_01/mune_02/kubi_01/kubi_02/kubi_03/atama");
            m_HeadRotType = eHeadRotType.RotMinusZ;
            break;
          case 3: // 骨系
            trs = new Transform[3];
            trs[0] = m_Model.transform.Find("T/mune/kubi_A_01/kubi_A_02");
            trs[1] = m_Model.transform.Find("T/mune/kubi_A_01/kubi_A_02/kubi_A_03");
            trs[2] = m_Model.transform.Find("T/mune/kubi_A_01/kubi_A_02/kubi_A_03/atama");

            // Models without the kubi_A chain fall back to the two-bone kubi_B chain. The choice
            // depends only on whether the first A bone was found.
            if(null == trs[0]){
              trs = new Transform[2];
              trs[0] = m_Model.transform.Find("T/mune/kubi_B");
              trs[1] = m_Model.transform.Find("T/mune/kubi_B/atama_B");
            }
            m_HeadRotType = eHeadRotType.RotMinusY;
            break;
        }

        return trs;
    }

    // Modelフォルダが0000始まりになっているので、それようにリストを設定
    private static string[] m_TypeDirName = { "wv", "wo", "hr", "bd", "bf", "dr", "wv", "wo", "hr", "bd", "bf", "dr" };
    // 大元モーション
    static private string[] m_MotionName = { "monster_wv", "monster_wo", "monster_hr", "monster_bd", "monster_bf", "monster_dr", "monster_wv", "monster_wo", "monster_hr", "monster_bd", "monster_bf", "monster_dr" };
}
