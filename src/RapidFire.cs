/*
 * Keeps a rapid-fire timer. GoFire turns it on and adds a duration based on the lightning upgrade
 * level. Update counts it down on the game-time clock and turns it off at zero, and newfireTime
 * hands out the latest set duration once.
 */
using UnityEngine;

public class RapidFire : MonoBehaviour {

    private bool  fireFlg;
    private float fireSec;
    /// <summary>
    /// The last total set by GoFire or SetTime. newfireTime returns it and resets it to 0, so each
    /// value is read only once.
    /// </summary>
    private float newfireSec;

    // Use this for initialization
    void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
		if(fireFlg)
		{
            fireSec -= TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
			if(fireSec<=0.0f)
			{
                fireSec = 0.0f;
                fireFlg = false;
			}
		}
	}

    public bool IsRapid()
    {
        return fireFlg;
    }
    public float GetTime()
    {
        return fireSec;
    }
    public float newfireTime(){
		float time = newfireSec;
		newfireSec = 0.0f;
		return time;
	}

    public void SetTime( float time )
    {
        // SetTime sets only the remaining time, not fireFlg, so a timer that is off stays off.
        fireSec = time;
        newfireSec = time;
    }
    public void GoFire(){
        fireFlg = true;
        // Time is added, not replaced. Firing with 2 s left at level 2 gives 2 + 4.0 = 6 s.
        addFireSec( getFireSec() );
        newfireSec  = fireSec;
        CoinEffect.Instance().Init(2);
    }
    private float getFireSec(){
        float ret = 3.0f;
        // Level 0, or any level outside 1 to 7, keeps the 3 second base.
        switch( MonsterStatus.LightningUpLevel() ){
            case 0:                        break;
            case 1: ret = 3.5f; break;
            case 2: ret = 4.0f; break;
            case 3: ret = 4.5f; break;
            case 4: ret = 5.0f; break;
            case 5: ret = 5.5f; break;
            case 6: ret = 6.0f; break;
            case 7: ret = 7.0f; break;
        }
        return ret;
    }
    private void addFireSec( float sec ){ fireSec += sec; }
}
