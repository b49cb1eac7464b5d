/*
 * Moves the pusher back and forth along z on a sine wave driven by game time. Update advances the
 * phase and computes the target z, and FixedUpdate writes that z to both the transform and the
 * Rigidbody.
 */
using UnityEngine;

public class Pusher : MonoBehaviour {
    private float min_z_power;
    private float min_z;

    private float min;
    private float max_z = 3f;
    private float speed = 1.5f;

    private int state;
    private int power_cnt;
    private float mm;
    private float move;
    private float pos_z;
    private float movtim;

	private Rigidbody rigid;
	// Use this for initialization
	void Awake()
    {
        min = min_z;
        pos_z = transform.position.z;
        move = speed;
        power_cnt = 0;
        mm = 0;
	}

    void Start(){
        rigid = gameObject.GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    private void Update()
    {
        PushMov();
    }

    private void FixedUpdate(){
        Vector3 v = new Vector3(transform.position.x, transform.position.y, pos_z);
        transform.localPosition = v;
        rigid.position = transform.position;
    }

    void PushMov()
    {
        movtim += TimeMng.DeltaTime(TimeMng.Type.GAMETIME);
        float h = ((max_z - min_z)/2);
        // With min_z left at 0 and max_z at 3, h is 1.5 and z swings between 0 and 3. When movtim
        // + 1 equals π/2 it peaks at 3, and the cycle repeats every 2π seconds of game time.
        pos_z = min_z + h + h * Mathf.Sin(movtim + 1);
    }
}
