/*
 * Runs the game-over screen. Start hides the canvas, background, buttons and record label. End
 * shows the banner, opens the animator, hides the play menu, reports achievements from the run's
 * stats, and starts a coroutine chosen by mode. Each coroutine waits out the animation, counts the
 * result up over 1.5 seconds, saves a new best to PlayerPrefs, reports to a leaderboard and then
 * reveals the buttons.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class GameOver : MonoBehaviour {
	[SerializeField]Text resultText;
	[SerializeField]Text bestText;

	public Image backGround;
	public PlayMenu playmenu;
	public Text newRecord;
	
	Animator anim;
	public AudioSource countSound;
	public GameObject buttons;

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
		GetComponent<Canvas>().enabled = false;
		buttons.SetActive(false);
		backGround.enabled = false;
		newRecord.enabled = false;
	}

	public void End(){
Admob.show();
		anim.SetBool("Open", true);

		GetComponent<Canvas>().enabled = true;
		backGround.enabled = true;

		playmenu.GetComponent<Canvas>().enabled = false;

		// TROPHY
		float maxSpeed = playmenu.GetmaxSpeed();
		// Each threshold is checked on its own, so a run over 280 reports both speed achievements;
		// 100 marks each as complete.
		if (maxSpeed > 250) {
			Social.ReportProgress("YOUR_ACHIEVEMENT_ID_250_KMH", 100, (bool succes) => {});
		}
		if (maxSpeed > 280) {
			Social.ReportProgress("YOUR_ACHIEVEMENT_ID_280_KMH", 100, (bool succes) => {});
		}
		float distance = playmenu.GetDistance();
		if (distance > 10) {
			Social.ReportProgress("YOUR_ACHIEVEMENT_ID_10_KM", 100, (bool succes) => {});
		}
		if (distance > 30) {
			Social.ReportProgress("YOUR_ACHIEVEMENT_ID_30_KM", 100, (bool succes) => {});
		}
		float avgSpeed = playmenu.GetavgSpeed(); 
		if (avgSpeed > 200) {
			Social.ReportProgress("YOUR_ACHIEVEMENT_ID_200_KM", 100, (bool succes) => {});
		}
		if (avgSpeed > 250) {
			Social.ReportProgress("YOUR_ACHIEVEMENT_ID_250_KM", 100, (bool succes) => {});
		}
		// Any mode other than N or T starts no coroutine, so the buttons stay hidden.
		string mode = UIEvents.GetMode ();
		if(mode == "N"){
			StartCoroutine(ShowScore());
		}
		else if(mode == "T"){
			StartCoroutine(ShowTime());
		}
	 
	}

    IEnumerator ShowScore(){
		
		while(anim.IsInTransition(0)){
			yield return new WaitForSeconds(0.1f); 
		}

		int newScore = playmenu.GetScore();
		// GetInt returns 0 when nothing is saved, so the first score always counts as a record.
		int bestScore = PlayerPrefs.GetInt("SCORE");
		bestText.text = bestScore.ToString();
		resultText.text = "0";

		yield return new WaitForSeconds(1f); 
		countSound.Play ();

		float t = 0;
		while(t<1.5f)
		{
			// Example: newScore 500 and t 0.75 show 250; the cast truncates, so the exact value is
			// set after the loop.
			resultText.text = ((int)Mathf.Lerp (0, newScore, t / 1.5f)).ToString ();

			yield return null;
			t += Time.deltaTime;
		}
		countSound.Pause ();

		resultText.text = newScore.ToString();
		if (newScore >= bestScore) {
			PlayerPrefs.SetInt("SCORE",newScore);
			bestScore = newScore;
			resultText.color = Color.red; 
			newRecord.enabled = true;
		}
		Social.ReportScore(bestScore, "YOUR_LEADERBOARD_ID_BEST_SCORE", (bool succes) => {});

		yield return new WaitForSeconds(0.5f); 
		buttons.SetActive(true);
	}
	
	IEnumerator ShowTime(){
		
		while(anim.IsInTransition(0)){
			yield return new WaitForSeconds(0.1f); 
		}

		int newTime = playmenu.GetTime();
		int bestTime = PlayerPrefs.GetInt("TIME");

		// An unsaved time reads as 0 and would beat every run, so the current time becomes the
		// best and the first run counts as a record.
		if (bestTime == 0) {
			bestTime = newTime;
		}

		bestText.text = PlayMenu.TimeFormat(bestTime) ;
		resultText.text = PlayMenu.TimeFormat (0) ;
		
		yield return new WaitForSeconds(1f); 
		countSound.Play ();
		
		float t = 0;
		while(t<1.5f)
		{
			resultText.text = PlayMenu.TimeFormat( (int)Mathf.Lerp (0, newTime, t / 1.5f)) ;
			
			yield return null;
			t += Time.deltaTime;
		}
		countSound.Pause ();
		
		resultText.text = PlayMenu.TimeFormat (newTime);
		// Lower time wins; an equal time also rewrites the record and turns the text red.
		if (newTime <= bestTime) {
			PlayerPrefs.SetInt("TIME",newTime);
			bestTime = newTime;
			resultText.color = Color.red; 
			newRecord.enabled = true;
		}
		Social.ReportScore(bestTime, "YOUR_LEADERBOARD_ID_BEST_TIME", (bool succes) => {});
		
		yield return new WaitForSeconds(0.5f); 
		buttons.SetActive(true);
	}
}
