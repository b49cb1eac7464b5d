/*
 * Queues visitor types and admits one to the town per inSec seconds of GAMETIME. When the town
 * already holds inMax, the oldest resident leaves. State lives on the first instance. The static
 * accessors hand back a fresh empty queue when there is none, so anything written to that queue is
 * lost.
 */
using UnityEngine;
using System.Collections.Generic;

//----------------------------------------------------
// 人口管理
// Regで来訪の要求をReqPoolに積み、一定間隔で一人ずつInPool（町の人口）へ入れる
// 人口が上限なら一番古い人が出て行く
//----------------------------------------------------
public class PeapleMng : MonoBehaviour {

	public static PeapleMng instance = null;

	private Queue<int> reqPool = null;	// 来訪待ち（種類）
	private Queue<int> inPool = null;	// 町にいる人（種類）
	private int   inMax = 30;			// 人口の上限
	private float inSec = 1.0f;			// 一人が入る間隔
	private float time;

	// 人の登録（0:兵士）
	public static void Reg( int type ){
		if( instance != null ){ instance.reqPool.Enqueue( type ); }
	}

	public static Queue<int> ReqPool{
		get { if( instance != null ){ return instance.reqPool; } return new Queue<int>(); }
		set { if( instance != null ){ instance.reqPool = value; } }
	}
	public static Queue<int> InPool{
		get { if( instance != null ){ return instance.inPool; } return new Queue<int>(); }
		set { if( instance != null ){ instance.inPool = value; } }
	}

	void Awake(){
		if( instance == null ){
			instance = gameObject.GetComponent< PeapleMng >();
			reqPool = new Queue<int>();
			inPool  = new Queue<int>();
		} else {
			Destroy( gameObject );
		}
	}

	// Update is called once per frame
	void Update () {
		// The timer resets while nobody is waiting, so the first request after an idle spell waits
		// a full interval.
		if( reqPool.Count == 0 ){
			time = 0.0f;
			return;
		}
		time += TimeMng.DeltaTime( TimeMng.Type.GAMETIME );
		if( time < inSec ){ return; }
		// Reset rather than reduced, so at most one person enters per frame and any leftover time
		// is dropped.
		time = 0.0f;

		// At 30 residents the oldest leaves before the newcomer enters, so the count stays at 30.
		if( inPool.Count >= inMax ){
			inPool.Dequeue();
		}
		inPool.Enqueue( reqPool.Dequeue() );
	}
}
