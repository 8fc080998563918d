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
        // Stays null when this object's collider is not a WheelCollider.
        wheelCollider = GetComponent<Collider>() as WheelCollider;
    }
}
