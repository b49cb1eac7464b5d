/*
 * The normal thrown medal. Throw stores a per-step displacement and starts a fixed-step state
 * machine: one upward force, then the medal moves by that displacement every physics step while a
 * raycast checks whether the step crossed a pusher. A pusher hit calls OtherCollision, which ends
 * the scripted motion so physics alone moves the medal. A pocketed medal credits coins and one exp
 * and updates monster state; a side-pocketed one only plays a sound.
 */
using UnityEngine;

/**
 * @brief メダル本体クラス
 *
 *  投げてから数フレームは補正用に腕に返ってくる挙動を除外している 
 */
public class Medal : IMedalBase {

    /// <summary>
    /// Applied every fixed step in state 2 and not scaled by time, so speed depends on the physics
    /// timestep.
    /// </summary>
    private Vector3 movvec;
    /// <summary>
    /// 0 means idle or left to physics, 1 means just thrown, and 2 means scripted movement.
    /// localState does no work in any state.
    /// </summary>
    private int     state;
    
	// Use this for initialization
	void Start () {
        SaveType.val = (int)MedalMng.EReqType.EREQ_NORMAL;
        // Normal medals fill both save index fields with random numbers.
        SaveTypeIndex.val = (int)( Random.value * 10000.0f );
        SaveTypeSubIndex.val = (int)( Random.value * 10000.0f );
    }
	
	// Update is called once per frame
	void Update () {
		ForceLost();
        ShowerMoveExe();
        localState();
    }
    void FixedUpdate(){
        localFixedState();
    }
    public void Throw( Vector3 vec ){
        movvec = vec * 1.0f;
        state = 1;
        // Continuous detection is used during the scripted flight. OtherCollision sets it back to
        // discrete.
        rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }
    private void localState(){
        switch( state ){
        case 0:
            break;
        case 1: break;
        case 2: break;
        case 3: break;
        case 4: break;
        }
    }
    private void localFixedState(){
        switch( state ){
        case 1:
            // Applied in a single fixed step only, because state moves to 2 right after.
            rigidbody.AddForce( new Vector3( 0, 55, 0 ) );
            state++;
            break;
        case 2:
            Vector3 prevpos = rigidbody.position;
            transform.position += movvec;
            // Copies the moved transform onto the rigidbody so the body takes the new position in
            // this step.
            rigidbody.position = transform.position;
            pusherRay( prevpos );
            break;
        }
    }
    private void pusherRay( Vector3 prevpos ){
        RaycastHit hit;
        // The ray covers exactly this step's movement, so a pusher passed between two steps is
        // still caught.
        Vector3 fwd = rigidbody.position - prevpos;
        float mag = fwd.magnitude;
        // The mask selects layer 11 only.
        int  layer = 1<<11;
        if ( Physics.Raycast(prevpos, fwd, out hit, mag, layer)){
            if( hit.collider == null ){ return; }
            if( hit.collider.tag == "pusher" ){
                // Snaps back to the pre-step position so the medal is not left past the pusher,
                // then hands it to physics.
                rigidbody.position = prevpos;
                OtherCollision( null );
            }
        }
    }

	// ゴール時処理
    public override void Pocket(){
        state = 0;
        PeapleMng.Reg(0);
        MedalMng.CoinCount( GimmickMng.GetCoinTwice() );
        
        MonsterStatus.SetMonsterAtkWeakGauge();
        GameUI.SetMonsterThumbnail();
        Status.AddExp( new CryptInt( 1 ) );
        SoundManager.PlaySE("MEDAL_GET",false);
		Destroy( gameObject );
	}
    public override void SidePocket(){
        SoundManager.PlaySE("COIN_LOSE",false);
		Destroy( gameObject );
	}
    public override void OtherCollision( Collision cinfo ){
        rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
        state = 0;
    }
}
