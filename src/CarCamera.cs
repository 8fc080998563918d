/*
 * Follows the object tagged Player, holding the y and z offsets the camera had from it at start (x
 * offset zero), easing toward that point every LateUpdate.
 */
using UnityEngine;

public class CarCamera : MonoBehaviour {
    Transform car;
    Vector3 distance;

    public float damping = 10;

    // Use this for initialization
    void Start() {
        car = GameObject.FindWithTag("Player").transform;

        distance.z = transform.position.z - car.position.z;
        distance.y = transform.position.y - car.position.y;
        distance.x = 0;
    }

    void LateUpdate() {
        Vector3 desiredPosition = car.position + distance;

        // The Lerp fraction is damping times frame time, so at 10 and 0.02 s the camera closes 20%
        // of the gap per frame.
        transform.position = Vector3.Lerp(transform.position, desiredPosition, damping * Time.deltaTime);

    }
}
