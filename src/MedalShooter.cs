/*
 * Fires medals where the player touches. Each Update, calcShotCoin ticks the five reload slots and
 * decides whether a shot is allowed. On a game-focus touch that no selected UI object has taken,
 * shoot casts the touch ray against this object's BoxCollider and launches a medal from 6 units
 * back along the ray. A normal shot costs one coin and restarts the reload timer of the slot
 * picked in calcShotCoin. A rapid-fire shot is free, goes 1.5 times as fast and leaves every slot
 * alone. shotIdx is reset at the start of each Update, so it is only meaningful inside that
 * frame's shoot.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//**************************************************************
//**
//**	メダル発射クラス
//**
//**************************************************************
public class MedalShooter : MonoBehaviour
{
    /// <summary>
    /// メダルのプレハブ
    /// </summary>
    public GameObject medal_prefab;

    private BoxCollider box;

    /// <summary>
    /// 発射に使うスロットの番号
    /// </summary>
    private int shotIdx;

    /// <summary>
    /// 再出現までの時間の配列
    /// </summary>
    private float[] shotTime;

    /// <summary>
    /// ショットスピードの差分固定値
    /// </summary>
    private float shotIntrval = 3.5f;

    /// <summary>
    /// 最大射撃数
    /// </summary>
    private int shotMax = 5;

    /// <summary>
    /// 発射数
    /// </summary>
    private int shotNum;
    public int ShotNum
    {
        get
        {
            return shotNum;
        }
    }

    /// <summary>
    /// 通しで撃った数
    /// </summary>
    public int tolalShotCount;
    public int TotalShotCount
    {
        get
        {
            return tolalShotCount;
        }
    }

    /// <summary>
    /// 撃てるかどうか
    /// </summary>
    private bool shotOkFlg = false;
    public bool IsShotOK
    {
        get
        {
            return shotOkFlg;
        }
    }

    void Awake()
    {
        // The collider's object is moved to local y 0.68 only at these two exact screen sizes; any
        // other resolution keeps its scene position.
        box = gameObject.GetComponent<BoxCollider>();

        //下画面拡大された場合
        if ((Screen.width == 1125 && Screen.height == 2436) || (Screen.width == 375 && Screen.height == 812))
        {
            //タッチ位置を調整
            box.transform.localPosition = new Vector3(0.0f, 0.68f, 0.0f);
        }
    }

    void Start()
    {
        // One reload timer per slot; a value of 0 or below means the slot is ready.
        shotTime = new float[shotMax];
        for (int i = 0; i < shotMax; i++)
        {
            shotTime[i] = 0.0f;
        }
    }

    void Update()
    {
        // -1 means no ready slot. calcShotCoin overwrites it with the index of the last ready slot
        // that a pocket medal can cover.
        shotIdx = -1;

        //ショットコインが可能かどうか
        bool flg = calcShotCoin();
        shotOkFlg = flg;

        //ショット可能な状態で射撃入力があれば
        if (flg && TouchManager.ButtonDown(TouchManager.Focus.GAME))
        {
            //EventSystemを持っているかチェック
            EventSystem eventSystem = EventSystem.current;
            // A touch made while a UI element is selected fires nothing, so UI presses do not also
            // shoot.
            if (eventSystem != null && eventSystem.currentSelectedGameObject != null)
            {
                return;
            }
            shoot();
        }
    }

    void FixedUpdate()
    {
    }

    Ray GetTouchRay()
    {
        Ray ray;
        Camera camera = GameCamera.GetGameCamera();
        ray = camera.ScreenPointToRay(TouchManager.GetPosition(TouchManager.Focus.GAME));
        return ray;
    }

    //射撃
    void shoot()
    {
        Ray ray = GetTouchRay();
        RaycastHit hitInfo = new RaycastHit();
        // Only touches whose ray hits this collider within 10000 units fire; the hit point becomes
        // the spawn origin.
        if (box.Raycast(ray, out hitInfo, 10000.0f))
        {
            ray.origin = hitInfo.point;

            //ラピッドモードなら単発処理
            if (GimmickMng.IsRapidFire())
            {
                ray.direction.Normalize();
                // ScreenPointToRay gives a unit-length direction, so this steps 6 world units back
                // toward the camera.
                ray.origin = ray.origin - ray.direction * 6.0f;
                GameObject medalobj = Instantiate(medal_prefab, ray.origin, Quaternion.identity);
                medalobj.transform.parent = MedalMng.GetMedalParent();
                medalobj.GetComponent<Medal>().Throw(ray.direction * 1.5f);

                //サウンド
                SoundManager.PlaySE("LIGHTNING");
                //エフェクト
                EffectMng.Play(EffectMng.Type.LIGHTNING, medalobj.transform);
            }
            else
            {
                ray.direction.Normalize();
                ray.origin = ray.origin - ray.direction * 6.0f;
                GameObject medalobj = Instantiate(medal_prefab, ray.origin, Quaternion.identity);
                medalobj.transform.parent = MedalMng.GetMedalParent();
                medalobj.GetComponent<Medal>().Throw(ray.direction);

                // When a debug flag forced the shot with no ready slot, shotIdx is -1 and
                // setCoinWaitTime leaves all timers as they are.
                setCoinWaitTime(shotIdx);
                MedalMng.CoinCount(-1);
                //サウンド
                SoundManager.PlaySE("SHOT");
            }

            //撃たれたメダルの数をカウント
            tolalShotCount++;

        }
    }
    //発射できるかどうかを計算するルーチン
    bool calcShotCoin()
    {
        bool flg = true;

        //持ちメダルの計算
        int pocketmedal = MedalMng.GetTotalMedalNum();

        //発射数
        shotNum = 0;

        // Slots still counting down lose this frame's game time. A ready slot counts only while a
        // pocket medal remains to back it. For example, with 3 medals and all 5 slots ready,
        // shotNum becomes 3 and shotIdx becomes 2.
        for (int i = 0; i < shotMax; i++)
        {
            //再出現時間
            if (shotTime[i] > 0.0f)
            {
                shotTime[i] -= TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
            }
            else
            {
                if (pocketmedal <= 0)
                {
                    continue;
                }

                --pocketmedal;

                shotIdx = i;
                shotNum++;
            }
        }

        if (shotNum <= 0)
        {
            // With no slot ready, shooting is still allowed unless the debug coin-wait flag is on
            // or no medals are left.
            if (GameDebugMng.CoinWaitFlg() || pocketmedal <= 0)
            {
                flg = false;
            }
        }

        //ラピッドモードならOK
        if (GimmickMng.IsRapidFire())
        {
            // Rapid fire and the debug limit flag both force shooting on, whatever the slot and
            // medal state.
            flg = true;
        }

        if (GameDebugMng.LimitFlg())
        {
            flg = true;
        }

        return flg;
    }

    //再出現待ち時間をセット
    void setCoinWaitTime(int idx)
    {
        if (idx < 0)
        {
            return;
        }

        // The first and last slots simply get the full 3.5 s. A middle slot takes over the
        // remaining time of the next slot, which then gets the full 3.5 s. For example, firing
        // slot 2 while slot 3 has 1.2 s left gives slot 2 1.2 s and slot 3 3.5 s.
        if (idx >= (shotMax - 1) || idx == 0)
        {
            shotTime[idx] = shotIntrval;
        }
        else
        {
            shotTime[idx] = shotTime[idx + 1];
            shotTime[idx + 1] = shotIntrval;
        }
    }

}
