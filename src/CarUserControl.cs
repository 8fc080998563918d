using UnityEngine;

/// <summary>
/// Passes the player's steer and throttle/brake axes to CarControl each physics step.
/// </summary>
public class CarUserControl : MonoBehaviour {

	private CarControl car;

	void Awake () {
		car = GetComponent<CarControl>();
	}

	void FixedUpdate () {
		if (car.enabled) {
			car.Move(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		}
	}
}
