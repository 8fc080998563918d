/*
 * Hides this sign-in prompt once the user is authenticated, at Awake or after a successful
 * sign-in.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Massanger : MonoBehaviour {

	void Awake () {
		if (Social.localUser.authenticated) {
			gameObject.SetActive(false);
		}
	}
	public void ClickedSignin() {
		Social.localUser.Authenticate((bool succes) => {
			if (!succes) {
				return;
			}
			gameObject.SetActive(false);
		});
	}

}
