/*
 * Tracks a held state and an active state for the maelstrom. Get marks it held and turns its UI
 * on, and On starts a use lasting enableTime (30 seconds). Update counts the time down on the
 * battle clock; at zero it clears both flags and turns the UI off.
 */
using UnityEngine;

public class MaelStrom : MonoBehaviour {

    private float time = 0;
    private bool haveFlg = false;
    private bool useFlg = false;
    private float enableTime = 30.0f;

    public void Get(){
        GameUI.MaelStromOn();
        haveFlg = true;
    }

	public void On(){
        time=enableTime;
        useFlg = true;
    }
    public bool IsHave(){return haveFlg;}
    public bool IsUse(){return useFlg;}
    public float GetTime(){return time;}
    public void SetTime(float t){time=t;}

	// Use this for initialization
	void Start () {
        useFlg = false;
	}
	
	// Update is called once per frame
	void Update () {
        if(useFlg){
            // The countdown runs only while useFlg is set. It uses battle time, so it pauses
            // whenever that clock does.
            time -= TimeMng.DeltaTime(TimeMng.Type.BATTLE);
            if(time <= 0.0f){
                time = 0.0f;
                useFlg = false;
                haveFlg = false;
                GameUI.MaelStromOff();
            }
        }
	}
}
