/*
 * Keys S and L save screenshots, L at double size; D erases all stored preferences.
 */
using UnityEngine;

public class Capture : MonoBehaviour {
	void Update(){
		if(Input.GetKeyDown(KeyCode.S)){
			Application.CaptureScreenshot ("captureS.png");
		}
		if(Input.GetKeyDown(KeyCode.L)){
			Application.CaptureScreenshot ("captureL.png" , 2);
		}
		if(Input.GetKeyDown(KeyCode.D)){
			PlayerPrefs.DeleteAll();
		}
	}
}
