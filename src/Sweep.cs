/*
 * Plays a sweep as a state machine. State 0 records the game camera's pose, and state 1 eases the
 * camera to a fixed pose over two seconds and then spawns the Tunamiprefab child. State 10 moves
 * the sweep toward -z at 15 units per second, state 11 eases the camera back, and state 12 sets
 * IsEnd so GimmickMng can destroy the object.
 */
using UnityEngine;

public class Sweep : MonoBehaviour {

	public GameObject Tunamiprefab;
	
	private int				state;
	private bool            isEnd;
	private Vector3			pos;
	private GameObject		tunami = null;
	private Vector3			camPos = new Vector3( 0.0f, 0.99f,  -9.32f );
	private Vector3			camRot = new Vector3( -18.0f, 0.0f, 0.0f );
	private Vector3			camOrgPos;
	private Vector3			camOrgRot;
	private float			camTime;

    public bool IsEnd{
        get{ return isEnd; }
    }

	// Use this for initialization
	void Start () {
		state = 0;
		pos = new Vector3( 0.0f, 5.0f, 24.0f );
		transform.position = pos;
		isEnd = false;
	}
	
	// Update is called once per frame
	void Update () {
		switch(state)
		{
		case 0: camset(); state++;	break;
		case 1: if(camMov()){
					GameObject tobj = Instantiate(Tunamiprefab);
					// Passing true keeps the prefab's world position; from then on the child moves
					// with the sweep.
					tobj.transform.SetParent(transform,true);
					// Resetting camTime lets camReverse count its two seconds from zero.
					camTime = 0.0f;
					state=10; }	
			break;
		case 10: move(); break;
		case 11: if(camReverse()){state++;} break;
		// -1 matches no case, so the object idles until its owner destroys it.
		case 12: isEnd = true; state=-1; break;
		}
	}
	
	void move(){
		pos.z -= TimeMng.DeltaTime( TimeMng.Type.GAMETIME ) * 15.0f;
		transform.localPosition = pos;
		// Starting at z 24 and moving 15 units per second, reaching -20 takes about 2.9 seconds of
		// game time.
		if(pos.z <= -20.0f){ 
			if( tunami != null ){ Destroy(tunami); }
			state++;
		}
	}

	void camset(){
		Camera cam = GameCamera.GetGameCamera();
		camOrgPos = cam.transform.localPosition;
		camOrgRot = cam.transform.localEulerAngles;
		camTime = 0.0f;
	}
	bool camMov(){
		bool ret = false;
		camTime += TimeMng.DeltaTime( TimeMng.Type.GAMETIME );
		// Clamping camTime to 2 makes the last frame land exactly on the target pose.
		if( camTime >= 2.0f ){
			camTime = 2.0f;
			ret = true;
		}
		Vector3 cpos = Easing.easeOutQuad( camOrgPos, camPos, 2.0f, camTime );
		Vector3 crot = Easing.easeOutQuad( camOrgRot, camRot, 2.0f, camTime );

		Camera cam = GameCamera.GetGameCamera();
		cam.transform.localPosition = cpos;
		cam.transform.localEulerAngles = crot;

		return ret;
	}

	/// <summary>
	/// Mirrors camMov with start and end swapped, so it returns the camera to the pose camset
	/// recorded.
	/// </summary>
	bool camReverse(){
		bool ret = false;
		camTime += TimeMng.DeltaTime( TimeMng.Type.GAMETIME );
		if( camTime >= 2.0f ){
			camTime = 2.0f;
			ret = true;
		}
		Vector3 cpos = Easing.easeOutQuad( camPos, camOrgPos, 2.0f, camTime );
		Vector3 crot = Easing.easeOutQuad( camRot, camOrgRot, 2.0f, camTime );
		
		Camera cam = GameCamera.GetGameCamera();
		cam.transform.localPosition = cpos;
		cam.transform.localEulerAngles = crot;
		
		return ret;
	}
}
