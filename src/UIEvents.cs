using UnityEngine;

/// <summary>
/// The title's mode buttons. The mode picked stays for the game scene to read through GetMode.
/// </summary>
public class UIEvents : MonoBehaviour {

	static string mode;

	public static string GetMode() {
		return mode;
	}

	// Each mode button passes "N" (normal), "T" (time attack) or "F" (free).
	public void SelectMode(string selected) {
		mode = selected;
		Admob.hide();
		Application.LoadLevel(1);
	}
}
