/*
 * Runs one physics-driven medal or prize piece whose motion callers drive through paired calls:
 * PrizeMoveStart, then PrizeMoveExe each frame and PrizeMoveFixedExe each physics step until
 * PrizeMoveEnd; Rise then RiseExe; Shower then ShowerMoveExe. Awake builds the model child,
 * adjusts Life and makes the Rigidbody dynamic. Trigger and collision callbacks route by tag to
 * the pocket hooks, Damage and Sweep, and every contact ends a shower. ForceLost and
 * OnCollisionEnter keep the last valid pose so a NaN position can be restored or the piece
 * recreated, and pieces far out of bounds are counted and destroyed.
 */
using UnityEngine;

public class IMedalBase : MonoBehaviour {
	
	[SerializeField]
	private float								angVel = 90f;
	
	public 		   GameObject						ModelPrefab;
	public  	   CryptInt 					SaveType;
	public  	   CryptInt 					SaveTypeIndex;
	public  	   CryptInt						SaveTypeSubIndex;
	public 	  	   int							Life;
	
	// decel move
	private			Vector3						pos;
	protected		Rigidbody					rigidbody;
	protected       Collider					collider;
	private 		Vector3 					axis;
	public 			SideMove					sideMove;

	// rise move
	private			Vector3						riseFirstPosition;
	private			float						riseHeight;
	
	public Vector3 RiseFirstPosition
	{
	    get { return riseFirstPosition; }
	    set { riseFirstPosition = value; }
	}
	
	public float RiseHeight
	{
	    get { return riseHeight; }
	    set { riseHeight = value; }
	}
	
	private 		bool						isPlayRiseMotion;
	
	public bool IsPlayRiseMotion
	{
	    get { return isPlayRiseMotion; }
	    set { isPlayRiseMotion = value; }
	}

	// shower move
	public 			bool						showerFlg;
	public	  		Vector3 					showerVec;
	
	// maelstrom move
	[SerializeField]
	private					Vector3				maelstromTarget = new Vector3(0f, 6f, -6f);
	
	// visiter move
	private			float						angVel2;
	
	// last valid transform
	private			Vector3						pastpos;
	private			Quaternion					pastrot;
	
	// Use this for initialization
	void Awake () {

		// Each starts as a random number from 0 to 100000 until a caller sets it; KeepState
		// carries the values over to a recreated copy.
		SaveType = new CryptInt((int)(Random.value*100000));
		SaveTypeIndex = new CryptInt((int)(Random.value*100000));
		SaveTypeSubIndex = new CryptInt((int)(Random.value*100000));
	
		if(ModelPrefab != null) {
			int childnum = this.transform.childCount;
			// The model is only added when there are no children, so a copy made with Instantiate,
			// which already has the model child, does not get a second one.
			if(childnum == 0){
				GameObject temp = Instantiate(ModelPrefab);
				temp.transform.parent = this.transform;
				temp.transform.localPosition = new Vector3(0,0,0);
				temp.transform.localScale = new Vector3(1,1,1);
				// The root's rotation is reset and the model's world rotation is zeroed, so the
				// model sits upright however the object was placed.
				transform.localRotation = Quaternion.identity;
				Vector3 a = this.transform.eulerAngles;
				a.x = 0f;
				this.transform.eulerAngles = a;
				a = temp.transform.eulerAngles;
				a = new Vector3(0f,0f,0f);
				temp.transform.eulerAngles = a;
			}
		}
		
		MedalScale();
		
		rigidbody = gameObject.GetComponent<Rigidbody>();
		collider = gameObject.GetComponent<Collider>();
		rigidbody.isKinematic = false;
		if(collider != null)
			collider.isTrigger = false;
		pos = this.transform.position;
		// Example: Life 5 with CoinWaitFlg false becomes 15, and PowerHummerLevel 3 takes off 2
		// for 13. Levels outside 1 to 7 leave Life unchanged, and the floor of 1 keeps Life 1 at
		// level 7 from ending at -3.
		if(!GameDebugMng.CoinWaitFlg()){
			Life = Life * 3;
		}
		
		switch(MonsterStatus.PowerHummerLevel()) {
			case 1: case 2:
				Life--;				break;
			case 3: case 4:
				Life = Life - 2;	break;
			case 5: case 6:
				Life = Life - 3;	break;
			case 7: 
				Life = Life - 4;	break;
		}
		if(Life < 1) 
			Life = 1;
	}
	
	public void PrizeMoveStart()
	{
		// As a kinematic trigger the piece is moved only by SideMove, while medals still reach it
		// through OnTriggerEnter.
		collider.isTrigger = true;
		rigidbody.isKinematic = true;
		
		rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		
		sideMove = new SideMove();
		sideMove.Start(this.transform.position);
		
		//rotation
		Matrix4x4 ax = Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f,0.1f,1f));
		// The axis is the second row of the transform's matrix, with its middle element scaled by
		// 0.1; Quaternion.AngleAxis uses only its direction.
		axis = new Vector3(ax[1,0], ax[1,1], ax[1,2]);

	}
	
	public void PrizeMoveExe() 
	{
		if(sideMove == null) 
			return ;

		sideMove.Update();
		
		// pos covers 85% of the remaining gap to the SideMove position on each call, so going from
		// 0 toward 10 it reads 8.5, then 9.775; PrizeMoveFixedExe then applies pos to the body.
		pos += (sideMove.GetPosition()-pos) * 0.85f;

		
		// angVel2 shrinks by 0.85 per call; after Damage sets it to 3000, the first turn is
		// 90*2550*delta degrees.
		angVel2	*= 0.85f;
		Quaternion deltaRotation = Quaternion.AngleAxis(angVel*angVel2 * TimeMng.DeltaTime(TimeMng.Type.GAMETIME), axis );
		rigidbody.MoveRotation(rigidbody.rotation * deltaRotation);

		if(sideMove.IsEnd()) {
			Destroy(this.gameObject);
		}
	}
	public void PrizeMoveFixedExe()
	{

		if(sideMove == null) 
			return ;
		
		// Writing the position in the physics step keeps the kinematic body on the eased path.
		rigidbody.position = pos;
	}
	public void PrizeMoveEnd()
	{

		// Does nothing when no move is active; clearing sideMove also stops PrizeMoveExe,
		// PrizeMoveFixedExe and Damage.
		if(sideMove != null) {
			rigidbody.isKinematic = false;
			rigidbody.freezeRotation = false;
			collider.isTrigger = false;
		
			sideMove = null;
		}
		
	}
	
	public void Rise(float riseHeight)
	{
		// Needs a MeshCollider on the object; it is swapped for a capsule as tall as the rise,
		// with its centre moved by up to 0.02 on x and z.
		riseFirstPosition = rigidbody.position;
		this.riseHeight	= riseHeight;
		rigidbody.isKinematic = true;
		isPlayRiseMotion = true;
		
		MeshCollider mc = this.GetComponent<MeshCollider>();
		mc.enabled = false;
		
		//CapsuleCollider
		CapsuleCollider cc1 = gameObject.AddComponent<CapsuleCollider>();
		Vector3 temp3;
		temp3 = new Vector3();
		temp3.x = Random.Range(-0.02f,0.02f);
		temp3.z = Random.Range(-0.02f,0.02f);
		cc1.center = temp3;
		cc1.height = riseHeight;
		
	}
	
	
	public void RiseExe()
	{
		if(!isPlayRiseMotion)	return ;
		
		Vector3 temp;
		temp = new Vector3();
		// Each call jitters x and z within 0.02 of the start and lifts the piece by 0.01, so a
		// rise of 0.5 takes about 50 calls.
		temp.x =  riseFirstPosition.x + Random.Range(-0.02f,0.02f);
		temp.y = this.transform.position.y;
		temp.z = riseFirstPosition.z + Random.Range(-0.02f,0.02f);
		this.transform.position = temp;
		
		
		
		Vector3 temp2 = new Vector3(0,0.01f,0);
		this.transform.position += temp2;
		
		float goalheight = riseFirstPosition.y + riseHeight;
		// At the goal height the piece snaps into place, gets its mesh collider back, drops the
		// capsule and becomes dynamic again.
		if(rigidbody.position.y >= goalheight) {
			rigidbody.position = new Vector3(riseFirstPosition.x,goalheight,riseFirstPosition.z);
			MeshCollider mc = this.GetComponent<MeshCollider>();
			mc.enabled = true;
			
			CapsuleCollider cc = this.GetComponent<CapsuleCollider>();
			Destroy(cc);
			
			rigidbody.isKinematic = false;
			isPlayRiseMotion = false;
		}
	}
	
	public void Shower(Vector3 vec)
	{
		showerVec = vec * 1f;
		rigidbody.AddForce(0f,0f,0f);
		showerFlg = true;
	}
	
	public void ShowerMoveExe()
	{
		if(!showerFlg) 
			return ;
		
		// The piece moves by showerVec per unit of game time until any trigger or collision entry
		// calls ShowerEnd.
		this.transform.position += showerVec * TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
		rigidbody.MovePosition(this.transform.position);
	}
	
	public void ShowerEnd()
	{
		showerFlg = false;
	}
	
	public void ForceLost()
	{
		Vector3 newpos = this.transform.localPosition;

		// When all three coordinates are NaN, a piece whose child count is not 1 is moved back to
		// 0.1 above its last valid position; a piece with exactly one child is recreated there
		// instead.
		if( (float.IsNaN(newpos.x) && float.IsNaN(newpos.y) && float.IsNaN(newpos.z)) ) {
			Debug.Log("MedalBase ForceLost NaN ----------------------------------------------------------+ cinfo.gameObject.name + cinfo.contacts[0].point ");
			
			int childnum = this.transform.childCount;
			Debug.Log("MedalBase childCount " + childnum);
			if(childnum != 1){
				pastpos.y += 0.1f;
				transform.position = pastpos;
				transform.localPosition = pastpos;
				newpos = pastpos;
			
			}else{
				// The copy runs Awake again, so its SaveType values and Life are set back to this
				// piece's afterwards.
				GameObject oldcoin = Instantiate(this.gameObject,pastpos,pastrot);
				oldcoin.transform.parent = MedalMng.GetMedalParent();
				oldcoin.name = this.gameObject.name;
				KeepState(oldcoin.GetComponent<IMedalBase>());
				Destroy(this.gameObject);
				return ;
			}
		
		}else{
			// A piece at x or z of ±50 or beyond is counted and destroyed; otherwise its pose is
			// saved as the last valid one.
			if(newpos.x >= 50 || newpos.x <= -50) {
				Debug.Log("MedalBase ForceLost posX  x " + newpos.x + " y "  + newpos.y + " z "  + newpos.z + " pastx " + pastpos.x + " pasty "  + pastpos.y + " pastz "  + pastpos.z + this.gameObject.name);
				
				MedalMng.CoinCount(GimmickMng.GetCoinTwice());
				Destroy(this.gameObject);
				return ;
			}
			if(newpos.z >= 50 || newpos.z <= -50) {
				Debug.Log("MedalBase ForceLost posZ  x " + newpos.x + " y "  + newpos.y + " z "  + newpos.z + " pastx " + pastpos.x + " pasty "  + pastpos.y + " pastz "  + pastpos.z + this.gameObject.name );
				MedalMng.CoinCount(GimmickMng.GetCoinTwice());
				Destroy(this.gameObject);
				return ;
			}
			pastpos = newpos;
			pastrot = this.transform.rotation;
		}
		
		// This check also runs after NaN recovery; y must stay above -50 and below 30.
		if(newpos.y >= 30 || newpos.y <= -50) {
			Debug.Log("MedalBase ForceLost posY");
			MedalMng.CoinCount(GimmickMng.GetCoinTwice());
			Destroy(this.gameObject);
			return ;
		}
	}
	// A copy made to recover from a NaN position keeps this piece's medal type and Life.
	private void KeepState(IMedalBase copy)
	{
		copy.SaveType = SaveType;
		copy.SaveTypeIndex = SaveTypeIndex;
		copy.SaveTypeSubIndex = SaveTypeSubIndex;
		copy.Life = Life;
	}

	public virtual void MedalScale(){}
	
	public virtual void SidePocket(){}
	public virtual void Pocket(){}
	
	public virtual void OtherCollision(Collision cinfo){}
	
	void OnTriggerEnter(Collider other)
	{
		switch(other.gameObject.tag)
        {
            case "medal":
                Damage();
                break;
           	case "sweep":
                Sweep();
                break;
           
        }
		ShowerEnd();
	}
	void OnCollisionEnter(Collision cinfo)
	{

		// Uses the same NaN recovery as ForceLost but checks the world position; a valid pose is
		// saved before any tag handling.
		Vector3 newpos = this.transform.position;

		if( (float.IsNaN(newpos.x) && float.IsNaN(newpos.y) && float.IsNaN(newpos.z))) {
			Debug.Log("MedalBase OnCollisionEnter NaN ------------------------------------------" + cinfo.gameObject.tag + cinfo.gameObject.name);
			
			int childnum = this.transform.childCount;
			Debug.Log("MedalBase childCount " + childnum);
			if(childnum != 1){
				pastpos.y += 0.1f;
				transform.position = pastpos;
				transform.localPosition = pastpos;
				newpos = pastpos;
			
			}else{
				GameObject oldcoin = Instantiate(this.gameObject,pastpos,pastrot);
				oldcoin.transform.parent = MedalMng.GetMedalParent();
				oldcoin.name = this.gameObject.name;
				KeepState(oldcoin.GetComponent<IMedalBase>());
				Destroy(this.gameObject);
				return ;
			}
		}else{
			pastpos = newpos;
			pastrot = this.transform.rotation;
		}
		
        switch(cinfo.gameObject.tag)
        {
            case "pocket":
            	MedalMng.MadalGetCounter();
				// The effect plays 4 units above the piece for a pocket and 2 units above for a
				// side pocket; Pocket and SidePocket are empty hooks.
				newpos.y = newpos.y + 4;
				EffectMng.Play(EffectMng.Type.COIN_GET,newpos,new Vector3(0,0,0));
				Pocket();
                break;
            case "sidepocket":
				newpos.y = newpos.y + 2;
				EffectMng.Play(EffectMng.Type.COIN_LOST,newpos,new Vector3(0,0,0));
				SidePocket();
                break;
            case "wall":
                break;
            case "medal":
                Damage();
                break;
        }
		
		
		// Runs for every tag, including unlisted ones, and OtherCollision passes each collision
		// on.
		ShowerEnd();
		
		OtherCollision(cinfo);
    }
	
	private void Damage()
	{
		// Hits count only while a prize move is active.
		if(sideMove == null) 
			return ;
		
		EffectMng.Play(EffectMng.Type.HIT_COIN,this.transform.position,new Vector3(0,0,0));
		Life--;
		// When Life reaches zero, the move ends, velocity is cleared and the piece is launched
		// with force (0,0.25,1)*500 = (0,125,500) and a torque of -50 about x.
		if(Life <= 0) {
			SoundManager.PlaySE("PRIZE_DAMAGE", false);	
			Life = 0;
			PrizeMoveEnd();
			
			Vector3 temp = new Vector3(0,0.25f,0);
			temp = temp + Vector3.forward;
			temp = temp * 500f;
			rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
			rigidbody.velocity = new Vector3(0f, 0f, 0f);
			rigidbody.AddForce(temp);
			rigidbody.AddTorque(Vector3.right * -50f);
		}else{
			//hitdamage
			SoundManager.PlaySE("PRIZE_HIT_A", false);
		}
		
		// PrizeMoveExe uses this spin only while the move continues, that is, after hits that
		// leave Life above zero.
		angVel2 = 3000f;

	}
	
	
	
	public void Sweep()
	{
		if(rigidbody.isKinematic) return ;
		
        // The up force ranges from 200 to 300 and the force along -z from 400 to 550.
        float upForce = 200f + Random.value * 100;
		float backForce = 400f + Random.value * 150;
        rigidbody.AddForce(new Vector3(0,upForce,-backForce));
	}
	
	public  void MaelStromExe()
	{
		if(GimmickMng.IsMaelStromUse()) {
			// Miss and BombMiss types and pieces left of x -3 are skipped; any prize move is ended
			// first so the forces take effect.
			if(this.SaveType.val == (int)MedalDef.MedalType.Miss) 	return ;
			if(this.SaveType.val == (int)MedalDef.MedalType.BombMiss) 	return ;
			if(this.transform.position.x < -3) return ;
			
			if(sideMove != null) {
				PrizeMoveEnd();
			}
			
			Vector3 towards = maelstromTarget - this.transform.position;
			
			// If the target lies toward -z of the piece, the piece is pulled toward it with force
			// 30; otherwise it is pushed down with force 100.
			if(Vector3.Dot(towards , Vector3.forward ) < 0f) {
				towards.Normalize();
				rigidbody.AddForce(towards * 30f);
			}else{
				rigidbody.AddForce(new Vector3(0f, -100f,0f));
			}
		}
	}
}
