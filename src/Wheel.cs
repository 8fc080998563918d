/*
 * Per-wheel data that CarControl reads and writes: its collider, whether it is powered or steers,
 * the model to rotate, and skid trail state.
 */
using UnityEngine;

public class Wheel : MonoBehaviour
{

    [HideInInspector]
    public WheelCollider wheelCollider;

    public Transform modelTransform;

    public bool powered;
    public bool steerable;

    [HideInInspector]
    public float spinAngle;
    [HideInInspector]
    public bool skiding;
    [HideInInspector]
    public Transform skidTrail;

    private void Start()
    {
        // Stays null when this object has no WheelCollider.
        wheelCollider = GetComponent<WheelCollider>();
    }
}
