/*
 * Keeps track of the active showers through a single instance. Each static wrapper forwards to the
 * instance and returns null, 0 or true when there is none. Req and Jackpot instantiate the prefab
 * under this object, configure it and give it a rolling ID. Shower calls Delete with that ID when
 * it finishes, and IsShowerEnd reports true once no listed shower has that ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShowerMng : MonoBehaviour
{
    public static ShowerMng instance = null;

    public GameObject ShowerPrefab;
    private List<GameObject> showerList;
    private int showerID;

    public static int ShowerID
    {
        get
        {
            if (instance != null)
            {
                return (instance.showerID);
            }
            return (0);
        }

        set
        {
            if (instance != null)
            {
                instance.showerID = value;
            }
        }
    }

    public static List<GameObject> GetShowerList
    {
        get
        {
            if (instance != null)
            {
                return (instance.showerList);
            }
            return (null);
        }
    }

    public static Shower Req(int type)
    {
        if (instance != null)
        {
            return (instance.req(type));
        }
        return (null);
    }

    public static Shower Jackpot( int num)
    {
        if( instance != null)
        {
            return( instance.jackpot( num));
        }
        return null;
    }

    public static void Delete(int id)
    {
        if (instance != null)
        {
            instance.deleteShowerObj(id);
        }
    }

    public static bool IsShowerEnd(int id)
    {
        if (instance != null)
        {
            return (instance.isShowerEnd(id));
        }
        return (true);
    }

    void Awake()
    {
        // The first ShowerMng to wake becomes the instance; any later one destroys its GameObject.
        // Nothing here clears instance.
        if (instance == null)
        {
            instance = gameObject.GetComponent<ShowerMng>();
            showerList = new List<GameObject>();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    // コインの雨を降らせるようリクエスト
    private Shower req(int val)
    {
        GameObject go = Instantiate(ShowerPrefab);

        showerList.Add(go);

        go.transform.parent = transform;
        Shower sh = go.GetComponent<Shower>();
        // The shower is configured right after Instantiate, before its Start runs.
        sh.SetType(val);
        sh.ID = showerID;
        showerID++;
        // IDs wrap within 0 to 255, so 255 is followed by 0. If more than 256 showers are alive,
        // IDs repeat and each lookup acts on the first match in list order.
        showerID &= 0xff;

        return sh;
    }

    // ジャックポット用
    private Shower jackpot( int num)
    {
        GameObject go = Instantiate(ShowerPrefab);
        
        showerList.Add(go);
        
        go.transform.parent = transform;
        Shower sh = go.GetComponent<Shower>();
        sh.SetJackPot( num);
        sh.ID = showerID;
        showerID++;
        showerID &= 0xff;

        return sh;
    }

    // idでシャワーを取得
    private Shower getShowerObject(int id)
    {
        Shower ret = null;

        for (int i = 0; i < showerList.Count; i++)
        {
            // A linear search that returns null when no shower has the ID.
            if (showerList[i].GetComponent<Shower>().ID == id)
            {
                ret = showerList[i].GetComponent<Shower>();
                break;
            }
        }

        return (ret);
    }

    private void deleteShowerObj(int id)
    {
        for (int i = 0; i < showerList.Count; i++)
        {
            if (showerList[i].GetComponent<Shower>().ID == id)
            {
                // Destroy takes effect later in the frame, but the list entry is removed at once,
                // so IsShowerEnd reports true straight away.
                Destroy(showerList[i]);
                showerList.RemoveAt(i);
                break;
            }
        }
    }
    // シャワーがすでに終了しているか
    private bool isShowerEnd(int id)
    {
        bool ret = true;
        for (int i = 0; i < showerList.Count; i++)
        {
            if (showerList[i].GetComponent<Shower>().ID == id)
            {
                ret = false;
                break;
            }
        }
        return (ret);
    }
}
