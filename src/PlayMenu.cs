using UnityEngine;

/// <summary>
/// The run's HUD. While the player's car is enabled it counts the time, the distance and the top
/// speed. In mode T the run finishes once the distance reaches goalDistance.
/// </summary>
public class PlayMenu : MonoBehaviour {

	[SerializeField]
	private float goalDistance = 10f;	// km
	private CarControl car;
	private float time;					// s
	private float distance;				// km
	private float maxSpeed;				// km/h
	private bool finished;

	void Start () {
		car = GameObject.FindWithTag("Player").GetComponent<CarControl>();
	}

	void Update () {
		if (!car.enabled) {
			return;
		}
		float speed = Mathf.Abs(car.CurrentSpeed) * 3.6f;
		time += Time.deltaTime;
		distance += speed * Time.deltaTime / 3600f;
		maxSpeed = Mathf.Max(maxSpeed, speed);

		if (UIEvents.GetMode() == "T" && !finished && distance >= goalDistance) {
			finished = true;
			car.finish();
		}
	}

	public float GetmaxSpeed() { return maxSpeed; }

	public float GetDistance() { return distance; }

	public float GetavgSpeed() { return time > 0f ? distance / time * 3600f : 0f; }

	// Whole metres driven.
	public int GetScore() { return (int)(distance * 1000f); }

	// Whole milliseconds.
	public int GetTime() { return (int)(time * 1000f + 0.5f); }

	// m:ss.ff, so 83450 ms gives "1:23.45".
	public static string TimeFormat(int ms) {
		return string.Format("{0}:{1:00}.{2:00}", ms / 60000, ms / 1000 % 60, ms / 10 % 100);
	}
}
