using UnityEngine;

/// <summary>
/// Rights the car once it has stayed tipped past upright and moving slower than velocityThreshold
/// for longer than waitTime seconds.
/// </summary>
public class CarSelfRighting : MonoBehaviour {

	private float lastOkTime;
	[SerializeField] private float waitTime = 3;
	[SerializeField] private float velocityThreshold = 1;
	
	// Update is called once per frame
	void Update () {
		// if we are reasonably upright or moving rapidly
		if (transform.up.y > 0 || GetComponent<Rigidbody>().velocity.magnitude > velocityThreshold) {
			// then update time
			lastOkTime = Time.time;
		}
		//if we have not been ok for more then wait time then right the car
		if (Time.time > lastOkTime + waitTime) {
			// Runs each frame until lastOkTime refreshes; the upward lift and upright rotation
			// normally make the next check pass.
			RightCar();
		}
	}

	// this controls actually righting the car
	private void RightCar() {
		// move it above the surface
		transform.position += Vector3.up;
		
		// set its roation facing forward, but pointing straight up.
		transform.rotation = Quaternion.LookRotation(transform.forward);
	}
}
