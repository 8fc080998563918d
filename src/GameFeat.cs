/*
 * Connects to an Android Java plugin through Unity's Java wrappers and persists across scenes. It
 * activates the plugin on start and again on every resume. Escape opens an exit popup on scene 0
 * and otherwise returns to scene 0. The app quits when a message arrives at
 * didFinishGameFeatPopup.
 */
using UnityEngine;

public class GameFeat : MonoBehaviour {
	
	private AndroidJavaClass plugin;
	private AndroidJavaClass unityPlayer;
	private AndroidJavaClass gfAppController;
	private AndroidJavaObject activity;
	
	void Start ()
	{
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		plugin = new AndroidJavaClass( "jp.basicinc.gamefeat.android.unity.GameFeatUnityPlugin" );
		plugin.CallStatic( "activateGF", activity ,false, false, true);
		DontDestroyOnLoad (gameObject);
	}
	
	void OnApplicationPause( bool pauseStatus ) 
	{
		// Runs only on resume, when pauseStatus is false; the activity is fetched again instead of
		// reusing the one stored in Start.
		if(!pauseStatus){
			unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			plugin = new AndroidJavaClass( "jp.basicinc.gamefeat.android.unity.GameFeatUnityPlugin" );
			plugin.CallStatic( "activateGF", activity ,false, false, true); 
		}
	} 

	void Update ()
	{
		if(Input.GetKeyUp (KeyCode.Escape))
		{
			if(Application.loadedLevel == 0){
				loadExitPoupGF();
			}
			else{
				Application.LoadLevel(0);
			}
		}
	} 

	/// <summary>
	/// Static, so any script can open the controller screen without a reference; each call builds a
	/// new controller object and reads the current activity again.
	/// </summary>
	public static void loadGF()
	{
		AndroidJavaObject Instance = new AndroidJavaObject ("jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController");
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		Instance.Call("show",activity);
	} 
	public void loadExitPoupGF() 
	{
		AndroidJavaClass plugin = new AndroidJavaClass( "jp.basicinc.gamefeat.android.unity.GameFeatUnityPlugin" );
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		// Passes this GameObject's name along with the activity.
		plugin.CallStatic( "loadExitPopupAd", activity , name );
	}

	void didFinishGameFeatPopup(string msg)
	{
		// Quits whatever msg contains.
		Application.Quit();
	} 
}
