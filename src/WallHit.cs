/*
 * On each physics step while a collider stays in the trigger, pushes its rigidbody along x by
 * Force.
 */
using UnityEngine;

public class WallHit : MonoBehaviour {

    public float Force;

    void OnTriggerStay( Collider colli ){

        colli.GetComponent<Rigidbody>().AddForce( Force, 0, 0 );
    }
}
