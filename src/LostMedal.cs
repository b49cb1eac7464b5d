/*
 * Receives trigger-enter events from colliders and takes no action on them.
 */
using UnityEngine;

public class LostMedal : MonoBehaviour {

    void OnTriggerEnter( Collider obj ){
    }
}
