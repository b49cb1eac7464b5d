/*
 * Keeps a single instance that hands out the game and battle cameras, returning null from both
 * getters when there is no instance. On two exact screen sizes it moves its own object to a fixed
 * local position.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {
    public  static GameCamera  instance     = null;
    public        Camera       game         = null;
    public        Camera       battle       = null;

    public static Camera GetGameCamera() {
        if(instance != null){ return instance.game; }
        return null;
    }

    public static Camera GetBattleCamera() {
        if(instance != null){ return instance.battle; }
        return null;
    }

    ////////////////////////////////////////////////////////////////////////
    void Awake () {
        if(instance == null){
            instance = gameObject.GetComponent<GameCamera>();

            //縦長画面サイズ
            if ((Screen.width == 1125 && Screen.height == 2436) || (Screen.width == 375 && Screen.height == 812))
            {
            // Only 1125x2436 or 375x812 (the same aspect ratio) trigger this move; every other
            // size keeps the position set in the scene.
            instance.gameObject.transform.localPosition = new Vector3(0, 8, -9.5f);
            }
        } else {
            Destroy(gameObject);
        }
    }

    void Start () {
    }
    
    void Update () {
    }
}
