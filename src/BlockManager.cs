/*
 * Keeps a row of level blocks spaced interval apart along z, centred on the camera. Every 0.1s it
 * finds the block nearest the camera. Whenever that block is not at the middle list position, it
 * moves end blocks to the opposite end, so the track extends in the direction the camera travels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockManager : MonoBehaviour {

	Transform cam;				// A reference to the main camera in the scenes transform
	public Transform[] blocks;						// Array of level prefabs.
	[SerializeField]
	private float interval = 200;
	LinkedList<Transform> blockList = new LinkedList<Transform>();


	// Use this for initialization
	IEnumerator Start () {
		cam = Camera.main.transform;

		for(int i = 0; i < blocks.Length; i++) {
			blockList.AddLast(blocks[i]);
		}

		// Example: 5 blocks give center 3; if the nearest block is node 2, one block moves from
		// the back to the front, making it node 3.
		int center = Mathf.CeilToInt(blockList.Count / 2f);
		while(true){
			float nearestDistance = Mathf.Infinity;
			int counter = 0;
			int nodeNum = 0;
			LinkedListNode<Transform> node = blockList.First;
			while(node != null) {
				counter++;
				float distance = Mathf.Abs(cam.position.z - node.Value.position.z);
				if(distance > nearestDistance) {
					break;
				}
				nearestDistance = distance;
				nodeNum = counter;
				node = node.Next;
			}

			while(nodeNum < center) {
				LinkedListNode<Transform> lastNode = blockList.Last;
				blockList.RemoveLast();
				lastNode.Value.position = blockList.First.Value.position + Vector3.forward * interval;
				blockList.AddFirst(lastNode);
				nodeNum += 1;
			}

			while(nodeNum > center) {
				LinkedListNode<Transform> firstNode = blockList.First;
				blockList.RemoveFirst();
				firstNode.Value.position = blockList.Last.Value.position - Vector3.forward * interval;
				blockList.AddLast(firstNode);
				nodeNum -= 1;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}
}
