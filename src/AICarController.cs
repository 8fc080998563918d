/*
 * Drives all AI traffic across four lanes, each a linked list ordered along its travel direction.
 * Cars enter through UpdateCar, which also respawns them at a random lane and speed near the
 * player. Every 0.1s a coroutine recycles distant cars, adjusts each car's speed to the car ahead,
 * lets outer-lane cars cut inward to pass, and tops up the car count. Update then moves every car
 * each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class AICarController : MonoBehaviour {
	public struct laneParam{
		public float position;
		public bool reversing;
		public laneParam(float p, bool r) {
			position = p;
			reversing = r;
		}
	}
	public const float defultDestroyDistance = 100;
	public laneParam[] lane = new laneParam[4]{
		new laneParam(-5.6f, false),
		new laneParam(-1.8f, false),
		new laneParam(1.8f, false),
		new laneParam(5.6f, false),
	};
	/// <summary>
	/// Index matches laneNum; a node's Previous is the car ahead, which is read as the leader.
	/// </summary>
	LinkedList<AICar>[] carsonLanes = new LinkedList<AICar>[]{
		new LinkedList<AICar>(),
		new LinkedList<AICar>(),
		new LinkedList<AICar>(),
		new LinkedList<AICar>(),
	};
	public GameObject[] aiCar;
	public int carNumLimit;
	public int carsNum { get; private set; }
	Transform playerCar;
	public float lowerLimitSpeed;
	public float upperLimitSpeed;
	[SerializeField]
	private float minInterval = 15f;
	WaitForSeconds checkSeconds = new WaitForSeconds(0.1f);

	void Awake() {
		playerCar = GameObject.FindWithTag("Player").transform;
	}

	// Use this for initialization
	IEnumerator Start() {
		while(true) {
			for(int i = 0; i < carsonLanes.Length; i++) {
				LinkedListNode<AICar> node = carsonLanes[i].First;
				for(LinkedListNode<AICar> next; node != null; node = next) {
					next = node.Next;
					AICar car = node.Value;
					// Distant cars are respawned, not destroyed; next was saved first because
					// UpdateCar unlinks the node.
					float distance = Mathf.Abs(playerCar.position.z - car.transform.position.z);
					if(distance > car.destroyDistance) {
						UpdateCar(node);
					}else{
						AICar previousCar = node.Previous == null ? null : node.Previous.Value;
						// With no leader, the gap is infinite and the relative speed negative
						// infinity, so neither closing branch fires.
						distance = previousCar == null ? float.PositiveInfinity : Mathf.Abs(previousCar.transform.position.z - car.transform.position.z);
						float relativeV = previousCar == null ? float.NegativeInfinity : car.speed - previousCar.speed;
						float passTime = 3.5f;
						if(distance < minInterval) {
							car.speed = node.Previous.Value.speed;
						}else if(distance < (relativeV * passTime)) {
							// Only outer-lane cars try to pass, toward the adjacent inner lane;
							// the default case continues the lane loop, skipping this car for the
							// tick.
							if(i == 0 || i == 3) {
								int targetLane;
								switch(car.laneNum) {
								case 0:
									targetLane = 1;
									break;
								case 3:
									targetLane = 2;
									break;
								default:
									continue;
								}
								int intervalSign = (lane[targetLane].reversing ? -1 : 1);
								LinkedListNode<AICar> backNode = null;
								LinkedListNode<AICar> forwardNode = null;

								// Walking from the front, forwardNode ends as the last car ahead
								// by the sign of the z offset and backNode as the first car
								// behind.
								LinkedListNode<AICar> n = carsonLanes[targetLane].First;
								while(n != null) {
									float interval = n.Value.transform.position.z - car.transform.position.z;
									if(Mathf.Sign(interval) != intervalSign) {
										backNode = n;
										break;
									}else{
										forwardNode = n;
										n = n.Next;
									}
								}
								float forwardSpeed = forwardNode == null ? float.PositiveInfinity : forwardNode.Value.speed;
								float backInterval = backNode == null ? float.PositiveInfinity : Mathf.Abs(backNode.Value.transform.position.z - car.transform.position.z);
								float forwardInterval = forwardNode == null ? float.PositiveInfinity : Mathf.Abs(forwardNode.Value.transform.position.z - car.transform.position.z);
								// Change lanes only if that car ahead beats the leader's speed and
								// both gaps exceed minInterval; a missing neighbour counts as
								// infinitely far.
								if(forwardSpeed > previousCar.speed && backInterval > minInterval && forwardInterval > minInterval) {
									node.List.Remove(node);
									car.laneNum = targetLane;
									if(forwardNode != null) {
										carsonLanes[targetLane].AddAfter(forwardNode, node);
									}else if(backNode != null) {
										carsonLanes[targetLane].AddBefore(backNode, node);
									}else{
										carsonLanes[targetLane].AddFirst(node);
									}
									car.sideSpeed = passTime-2;	//passTimeを調整してスピードを調整
									continue;
								}
							}
							// Otherwise ease toward the leader's speed by at most 1 per tick.
							if(car.speed != previousCar.speed) {
								car.speed = Mathf.MoveTowards(car.speed, previousCar.speed, 1f);
							}
						}else if(!car.crashed) {
							// Free road: outer lanes return to their own random speed, inner lanes
							// climb to upperLimitSpeed.
							if(i == 0 || i == 3) {
								car.speed = Mathf.MoveTowards(car.speed, car.defultSpeed, 1f);
							}else{
								car.speed = Mathf.MoveTowards(car.speed, upperLimitSpeed, 1f);
							}
						}
					}
				}
			}
			Spawn();
			yield return checkSeconds;
		}
	}

	// Update is called once per frame
	void Update () {
		for(int i = 0; i < carsonLanes.Length; i++) {
			for(LinkedListNode<AICar> node = carsonLanes[i].First; node != null; node = node.Next) {
				AICar car = node.Value;
				if(car.transform.position.x != lane[car.laneNum].position) {
					Vector3 position = car.transform.position;
					position.x = Mathf.MoveTowards(position.x, lane[car.laneNum].position, car.sideSpeed * Time.deltaTime);
					car.transform.position = position;
				}
				// Kinematic off-screen cars are moved by transform; others get a velocity unless
				// crashed.
				if(car.GetComponent<Rigidbody>().isKinematic) {
					car.transform.position += -car.transform.up * car.speed * Time.deltaTime;
				}else if(!car.crashed) {
					car.GetComponent<Rigidbody>().velocity = -car.transform.up * car.speed;
				}
			}
		}
	}

	/// <summary>
	/// Also does first placement: puts the car 100 units ahead of the player, at the list front,
	/// when the player outruns it in its travel direction, else 100 behind at the back.
	/// </summary>
	public void UpdateCar(LinkedListNode<AICar> node) {
		AICar car = node.Value;

		car.destroyDistance = defultDestroyDistance;		//追い越しのせいで距離を変えるかもしれないので

		if(node.List != null) {		//最初は相対的位置を決めるためにリストから外す
			node.List.Remove(node);
		}
		car.speed = car.defultSpeed = Random.Range(lowerLimitSpeed, upperLimitSpeed);	//速度はランダムに

		Vector3 position = new Vector3();
		position.y = 0;
		car.laneNum = Random.Range(0, lane.Length);	//レーンもランダムに
		position.x = lane[car.laneNum].position;
		float playerSpeed = playerCar.GetComponent<Rigidbody>().velocity.z;
		if(!lane[car.laneNum].reversing) {	//車の進んでいる側のレーンか、逆行側のレーン化で位置が変わる
			if(playerSpeed > 0 && Mathf.Abs(playerSpeed) > car.defultSpeed) {
				carsonLanes[car.laneNum].AddFirst(node);
				position.z = playerCar.position.z + defultDestroyDistance;
			}else{
				carsonLanes[car.laneNum].AddLast(node);
				position.z = playerCar.position.z - defultDestroyDistance;
			}
		}else{
			if(playerSpeed < 0 && Mathf.Abs(playerSpeed) > car.defultSpeed) {
				carsonLanes[car.laneNum].AddFirst(node);
				position.z = playerCar.position.z - defultDestroyDistance;
			}else{
				carsonLanes[car.laneNum].AddLast(node);
				position.z = playerCar.position.z + defultDestroyDistance;
			}
		}
		car.transform.position = position;

		// Player at z 0, spawn at 100, neighbour at 110: the offset of -10 opposes the +100 to the
		// player, so the car goes to 125 and destroyDistance becomes 125, avoiding instant
		// recycling.
		LinkedListNode<AICar> nearCar = node.Next == null ? node.Previous : node.Next;		//交差車線にスポーンした時に車間が開かないように
		if(nearCar != null) {
			Vector3 interval = position - nearCar.Value.transform.position;
			Vector3 toPlayer = position - playerCar.position;
			if(Mathf.Abs(interval.z) < minInterval || Mathf.Sign(interval.z) != Mathf.Sign(toPlayer.z)) {
				position.z = nearCar.Value.transform.position.z + Mathf.Sign(toPlayer.z) * minInterval;
				car.destroyDistance = Mathf.Abs(position.z - playerCar.position.z);
				car.transform.position = position;
			}
		}

		// Euler x 270 turns -up toward +z, the direction Update drives along; the 180 yaw reverses
		// it.
		if(!lane[car.laneNum].reversing) {		//左右どちらを向いているのか
			car.transform.rotation = Quaternion.Euler(new Vector3(270f, 0f, 0f));
		}else{
			car.transform.rotation = Quaternion.Euler(new Vector3(270f, 180f, 0f));
		}
	}

	/// <summary>
	/// Freezes every car's physics and disables this component, stopping Update.
	/// </summary>
	public void Finish() {
		for(int i = 0; i < carsonLanes.Length; i++) {
			for(LinkedListNode<AICar> node = carsonLanes[i].First; node != null; node = node.Next) {
				node.Value.GetComponent<Rigidbody>().isKinematic = true;
			}
		}
		enabled = false;
	}

	/// <summary>
	/// Unlinks off-screen cars every 0.1s until a pass finds every listed car off screen.
	/// </summary>
	IEnumerator deleteCar() {
		bool deleted = false;
		while(!deleted) {
			deleted = true;
			for(int laneNum = 0; laneNum < carsonLanes.Length; laneNum++) {
				LinkedListNode<AICar> node = carsonLanes[laneNum].First;
				while(node != null) {
					LinkedListNode<AICar> next = node.Next;
					if(!node.Value.GetComponent<Renderer>().isVisible) {
						carsonLanes[laneNum].Remove(node);
					}else{
						deleted = false;
					}
					node = next;
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	public void Spawn() {
		// Each new car registers itself through UpdateCar in its Start.
		while(carsNum < carNumLimit) {
			Instantiate(aiCar[carsNum%aiCar.Length]);
			carsNum++;
		}
	}
}
