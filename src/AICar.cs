/*
 * Represents one AI traffic car that the controller places, moves and recycles. On start it wraps
 * itself in a list node and passes it to the controller, which positions it. Its physics turns
 * kinematic while the car is off screen, unless it has crashed. A crash waits, honks a random horn
 * unless one is playing, blinks the car and its shadow, then respawns the same node.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AICar : MonoBehaviour {
	//速度制御用のスクリプトから書き換えられるもの
	[HideInInspector]
	public float speed;
	[HideInInspector]
	public float defultSpeed;
	[HideInInspector]
	public float sideSpeed;
	[HideInInspector]
	public int laneNum;
	[HideInInspector]
	public float acceleration;
	[HideInInspector]
	public bool crashed;
	private Renderer shadow;
	public AudioClip[] horn;
	[HideInInspector]
	public float destroyDistance = 90;

	AICarController controller;
	/// <summary>
	/// Made once in Start and reused, so each respawn unlinks and relinks this same node.
	/// </summary>
	LinkedListNode<AICar> node;

	void Start () {
		controller = GameObject.FindWithTag("AICarController").GetComponent<AICarController>();
		//重心を車体の形状に合わせて動かす
		GetComponent<Rigidbody>().centerOfMass = Vector3.zero;
		node = new LinkedListNode<AICar>(this);
		controller.UpdateCar(node);
		shadow = transform.GetChild(0).GetComponent<Renderer>();
	}

	void OnBecameVisible(){
		if(!crashed) {
			GetComponent<Rigidbody>().isKinematic = false;
		}
	}

	void OnBecameInvisible(){
		if(!crashed) {
			GetComponent<Rigidbody>().isKinematic = true;
		}
	}

	public void Crash() {
		crashed = true;
		StartCoroutine(Flash());
	}

	IEnumerator Flash() {
		int n = 0;
		yield return new WaitForSeconds(0.3f);
		if(!GetComponent<AudioSource>().isPlaying) {
			GetComponent<AudioSource>().clip = horn[Random.Range(0, horn.Length)];
			GetComponent<AudioSource>().Play();
		}
		while(n < 15) {
			// Stops early once the body is shown but off screen; otherwise it makes 15 toggles at
			// 0.1s.
			if(GetComponent<Renderer>().enabled && !GetComponent<Renderer>().isVisible) {
				break;
			}
			GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
			shadow.enabled = !shadow.enabled;
			n += 1;
			yield return new WaitForSeconds(0.1f);
		}
		GetComponent<Renderer>().enabled = true;
		shadow.enabled = true;
		crashed = false;
		GetComponent<Rigidbody>().isKinematic = true;
		controller.UpdateCar(node);
	}
}
