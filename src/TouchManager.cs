/*
 * Tracks which screen currently owns input through a static focus value, and answers touch queries
 * only for that screen. Input comes from the mouse button and position, or from AutoPlay while it
 * is playing. Callers change focus with ChangeFocus and compare against GetFocus; when no instance
 * exists, every focus check passes.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour {
	private static TouchManager instance = null;

    public enum Focus
    {
        GAME,
        SHOP,
        GACHA,
        GACHALIST,
		NAMEUI,
		OPTION,
		HELP,
        MONSTERLIST,
        MONSTERGOUSEI,
        MONSTERSYOUSAI,
        MONSTERGETBOX,
		RANKINGSTART,
		RANKING,
        RANKINGHOUSYU,
        PAYMENT,
        MESSAGEBOX,
        DEBUG,
    }

	int	touchCount;		//タッチの数
	int	touchTrg;		//タッチされたか
	int	touchRel;		//タッチが離されたか
	int touchMove;      //動かされているか
	Vector3[] touchPos;	//タッチの位置
    int touchMax = 10;
    Focus focus;

    public static TouchManager getInstance()
    {
        return instance;
    }

    //動画再生用関数
    public static bool ButtonDown()
    {
		if (AutoPlay.IsPlay()) {
			return AutoPlay.IsTouch();
		}else{
			return Input.GetMouseButtonDown (0);
		}
    }

    //動画再生用関数
    public static Vector3 GetPosition()
    {
		if (AutoPlay.IsPlay()) {
			return AutoPlay.GetTouchPos();
		}else{
			return Input.mousePosition;
		}
	}

    public static bool ButtonDown(Focus f) {
        // With no instance there is no gating; otherwise only the focused screen sees a press.
        if (instance != null && instance.focus != f) {
            return false;
        }
        return ButtonDown();
    }

    public static Vector3 GetPosition(Focus f) {
        if (instance != null && instance.focus != f) {
            // Unfocused callers get the zero vector instead of the real position.
            return new Vector3(0, 0, 0);
        }
		return GetPosition();
    }
    public static void ChangeFocus(Focus f)
    {
        if (instance != null)
        {
            instance.focus = f;
        }
    }

    public static Focus GetFocus() {
        if (instance != null) {
            return instance.focus;
        }
        // Falls back to GAME, the same focus that Start sets.
        return Focus.GAME;
    }

    public static bool BackBtn(Focus f) {
        if (instance != null) {
            if (instance.focus == f && Input.GetKeyDown(KeyCode.Escape)) {
                return true;
            }
            return false;
        }
        // Without an instance, the back key is reported to every caller.
        return Input.GetKeyDown(KeyCode.Escape);
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = gameObject.GetComponent<TouchManager>();
        }
        else{
            DestroyObject(gameObject);
        }
    }

	void Start () {
        // Start runs after Awake, so any ChangeFocus made before this point is reset to GAME.
        focus = Focus.GAME;
		touchPos = new Vector3[touchMax];
        for (int i = 0; i < touchMax; i++) {
			touchPos[i] = new Vector3(0,0,0);
		}
	}
		
	void Update () {
	}
}
