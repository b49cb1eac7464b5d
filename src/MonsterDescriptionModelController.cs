/*
 * Holds inspector references to a model camera and the model's root transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterDescriptionModelController : MonoBehaviour
{
    public Camera modelCamera;
    public Transform modelRoot;
}
