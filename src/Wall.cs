/*
 * Raises and lowers a stage wall model. Start finds Stage/wall01, records its position as the
 * raised target, drops it 12 units to rest, and moves the collider boxes from the WallCol prefab
 * under the two wall boxes. SetWall marks the wall up and adds time. Each frame the timer counts
 * down, and the model eases toward the raised or lowered height.
 */
using UnityEngine;

public class Wall : MonoBehaviour {

	public GameObject WallCol;

    private Vector3 target1;
    private Vector3 target2;
    private Vector3 defpos1;
    private Vector3 defpos2;

    private Vector3 target;
    private Vector3 defpos;

    private bool  wallFlg;
    private float waitSec;
    private float newwaitSec;
    private GameObject wallMdl;
    private GameObject wall1;
    private GameObject wall2;

    private float moveMax = 0.8f;
    private float waitPut = 1.0f;

	public void SetWall(){
		// The rising sound plays only when the wall was down. Calling again while it is up just
		// extends the time.
		if( !wallFlg ){SoundManager.PlaySE("KAZAN_UP",false);}
        wallFlg = true;
        // Adds 1 s plus 30 + 10 per wall level to whatever time remains. At level 2 that adds 1 +
        // 50 = 51 s.
        waitSec += waitPut + getWallUpTime();
        newwaitSec = waitSec;
        CoinEffect.Instance().Init(1);
	}
	public float GetWallTime(){
        return waitSec;
    }
	public float newWallTime(){
		float time = newwaitSec;
		newwaitSec = 0.0f;
		return time;
	}
    public void SetWallTime( float time )
    {
        waitSec = time;
        newwaitSec = waitSec;
    }

	public bool IsWall(){return wallFlg;}

	// Use this for initialization
	void Start () {
		wallMdl = GameObject.Find("Stage/wall01");
		wall1 = wallMdl.transform.Find("box01").gameObject;
		wall2 = wallMdl.transform.Find("box02").gameObject;

        target = wallMdl.transform.position;
        defpos = target;
        defpos.y -= 12.0f;
		wallMdl.transform.position = defpos;

		GameObject wallObj = Instantiate( WallCol );
		Transform w1 = wallObj.transform.Find( "box01_col" );
		Transform w2 = wallObj.transform.Find( "box02_col" );
		Vector3 vec1 = w1.localPosition;
		Vector3 vec2 = w2.localPosition;

		// The collider boxes keep their prefab offsets under the wall boxes, so they move with the
		// model. The leftover prefab instance is then destroyed.
		w1.parent = wall1.transform;
		w2.parent = wall2.transform;
		w1.localPosition = vec1;
		w2.localPosition = vec2;
		Destroy( wallObj );
	}
	
	// Update is called once per frame
	void Update () {
		wallAction();
	}

	private void wallAction(){
		if(wallFlg)
		{
			// The timer uses Time.deltaTime, while the movement below uses the game-time clock.
			waitSec -= Time.deltaTime;
			if(waitSec <= 0.0f)
			{
				wallFlg = false;
				waitSec = 0.0f;
				SoundManager.PlaySE("KAZAN_DOWN",false);
			}
		}

		if(wallFlg){wallUpMov();}
		else       {wallDownMov();}
	}
	private void wallUpMov(){
		float move;
		Vector3 npos = wallMdl.transform.position;
		// Each frame moves a fraction of the remaining gap, so the motion slows near the target.
		// For example, a 12 unit gap with a 0.02 s game-time step moves 0.72.
		move = ( target.y - npos.y ) * ( TimeMng.DeltaTime( TimeMng.Type.GAMETIME ) * 3.0f );
		if(move>moveMax){move=moveMax;}
		npos.y += move;
		wallMdl.transform.position = npos;
	}

	private void wallDownMov(){
		float move;
		Vector3 npos = wallMdl.transform.position;
        move = ( defpos.y - npos.y ) * ( TimeMng.DeltaTime( TimeMng.Type.GAMETIME ) * 3.0f );
		// Only an upper cap exists. Lowering gives a negative move, so descent is not limited by
		// moveMax.
		if(move>moveMax){move=moveMax;}
		npos.y += move;
		wallMdl.transform.position = npos;
	}

    private float getWallUpTime(){
        float ret = 30.0f;
        ret += 10.0f*MonsterStatus.WallLevel();
        return ret;
    }
}
