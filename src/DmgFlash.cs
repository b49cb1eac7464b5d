/*
 * Makes a boss model flash when it is hit by swapping every material of its skinned mesh between
 * its own shader and texture and an unlit flash texture. Update waits in state 0 until the Enemy
 * on the same object reports its model created, then setRenderer caches the materials with their
 * originals and the machine idles in state 1. FlashReq starts state 10, which toggles the
 * materials every flashInter seconds of battle time until flashTime has passed. State 11 then
 * keeps toggling until the originals are back and returns to state 1. setRenderer reads monsterid,
 * so SetMonsterID should hold the right id before the model finishes creating.
 */
using UnityEngine;

public class DmgFlash : MonoBehaviour
{
    /// <summary>
    /// Total seconds of toggling in state 10; FlashReq overwrites it on each accepted request.
    /// </summary>
    private float flashTime = 0.5f;
    private float flashInter = 0.02f;
    private float flashCount;
    private float flashIntrCnt;
    /// <summary>
    /// 0 waits for the model, 1 is idle, 10 flashes for flashTime, 11 finishes on the original
    /// look.
    /// </summary>
    private int state;
    public GameObject obj;
    /// <summary>
    /// 1 means the original materials are showing, so the next swap applies the flash look; 0 means
    /// the flash look is showing.
    /// </summary>
    private int changeIdx;
    private Material[] mat;
    private Shader[] shader;
    private Texture[] orgTex;
    private Texture flashTex;
    private Shader flashShader;

    private Enemy enemy;

    private string[] baseName = {
        "wv",           //スカイドラゴン
        "wo",           //ドッグ
        "hr",           //ホース
        "bd",           //バード
        "bf",           //カウ
        "dr",           //スネークドラゴン
    };
    private int monsterid;

    public void SetMonsterID(int id) {
        monsterid = id;
    }

    /** ボスモンスターが攻撃を受けた時の処理 */
    public void FlashReq(float time=0.5f, float intr=0.02f)
    {
        // Requests that come before setup or while a flash is still running are dropped, not
        // queued.
        if (state != 1)
            return;

        changeIdx = 1;
        flashTime = time;
        flashInter = intr;
        flashCount = 0;
        // Starting the interval counter full makes the first flash() call swap at once: with intr
        // 0.02, 0.02 plus any frame delta is already at least 0.02.
        flashIntrCnt = flashInter;
        state = 10;
    }

    /**
     * 初期化
     */
    // Use this for initialization
    void Start()
    {
        state = 0;
        enemy = GetComponent<Enemy>();
    }

    /**
     * メイン更新
     */
    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case 0:
                if (enemy.IsCreate() == true) {
                    setRenderer();
                    state += 1;
                }
                break;
            case 10:
                flash();
                if (flashTimeCount())
                    state = 11;
                break;
            case 11:
                // A flash that times out while the flash look is on keeps swapping here until the
                // originals are back, so the boss never idles in the flash look.
                if (changeIdx == 1) {
                    state = 1;
                }
                else {
                    flash();
                }
                break;
        }
    }

    /**
     * レンダラー情報設定
     */
    private void setRenderer()
    {
        MonsterData monsterData = MonsterTbl.Instance.GetData(monsterid);

        // BaseType indexes baseName, so it has to lie in 0 to 5.
        string res = baseName[monsterData.BaseType] + monsterData.ModelNo.ToString();

        SkinnedMeshRenderer sk = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        if (sk != null)
        {
            obj = sk.gameObject;

            flashShader = Shader.Find("Unlit/Texture");
            flashTex = Resources.Load("Texture/flash") as Texture;

            Renderer ren = obj.GetComponent<Renderer>();
            if (ren != null)
            {
                Debug.Log("get renderer");
                // The array is kept so that later shader and texture changes go to these same
                // Material objects.
                mat = ren.materials;
                orgTex = new Texture[ren.materials.Length];
                shader = new Shader[ren.materials.Length];
                for (int i = 0; i < mat.Length; i++)
                {
                    // Originals are stored per material index so that changeFlashTex can restore
                    // each material to its own shader and texture.
                    shader[i] = Shader.Find(mat[i].shader.name);
                    orgTex[i] = mat[i].mainTexture;
                }
            }
        }
    }


    /**
     * フラッシュ周りの制御
     */
    private void flash()
    {
        flashIntrCnt += TimeMng.DeltaTime(TimeMng.Type.BATTLE);
        // The counter resets to 0 after each swap, so later swaps come every flashInter seconds,
        // rounded up to whole frames.
        if (flashIntrCnt >= flashInter)
        {
            changeFlashTex();
            flashIntrCnt = 0.0f;
        }
    }

    private bool flashTimeCount()
    {
        bool flag = false;
        flashCount += TimeMng.DeltaTime(TimeMng.Type.BATTLE);
        // Returns true only on the frame the summed battle time reaches flashTime, for example 0.5
        // s, and resets the count for the next request.
        if (flashCount >= flashTime)
        {
            flashCount = 0.0f;
            flag = true;
        }
        return flag;
    }

    /** フラッシュテクスチャ切り替え */
    private void changeFlashTex()
    {
        // obj stays null when no SkinnedMeshRenderer was found; the states still advance but
        // nothing visible changes.
        if (obj == null)
            return;

        if (changeIdx == 0)
        {
            for (int i = 0; i < mat.Length; i++)
            {
                mat[i].shader       = shader[i];
                mat[i].mainTexture  = orgTex[i];
            }
            changeIdx = 1;
        }
        else
        {
            for (int i = 0; i < mat.Length; i++)
            {
                mat[i].shader      = flashShader;
                mat[i].mainTexture = flashTex;
            }
            changeIdx = 0;
        }
    }
}
