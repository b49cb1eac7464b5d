/*
 * Runs the Zeus sword timer. SetEnable adds time based on the upgrade level and turns the sword
 * on. Update counts down on game time and turns it off at zero, and newatkTime hands out the
 * latest duration once.
 */
using UnityEngine;

public class SwordofZeus : MonoBehaviour {

    private bool  isEnable;
    private float atkSec;
    private float newatkSec;
    private int   zeus;

    public void SetEnable(){

		zeus=MonsterStatus.ZeusUpLevel();
		// Level 0 counts as 1, so each call adds at least 40 seconds. At level 3 it adds 30 + 10*3
		// = 60.
		if(zeus==0){zeus=1;}
		addSec( 30.0f + 10.0f*zeus );
        newatkSec = atkSec;
        isEnable = true;
        CoinEffect.Instance().Init(4);
    }

    public bool IsEnable(){
        return isEnable;
    }
    public float GetTime()
    {
        return atkSec;
    }
    public float newatkTime(){
		float time = newatkSec;
		newatkSec = 0.0f;
		return time;
	}

    public void SetTime( float time )
    {
        // This sets only the remaining time, not isEnable, so a timer that is off stays off.
        atkSec = time;
        newatkSec = atkSec;
    }

    void Awake(){ atkSec = 0.0f; }

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
        if( isEnable ){
            atkSec -= TimeMng.DeltaTime( TimeMng.Type.GAMETIME );
            if( atkSec <= 0.0f ){
                atkSec = 0.0f;
                isEnable = false;
            }
        }
	}

    private void addSec( float sec ){ atkSec += sec; }
}
