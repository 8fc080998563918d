/*
 * Drives the game scene by scene through the Play helper, one test per job. Each test starts from
 * a fresh engine with Play.Title or Play.Game, feeds axes or key presses, and advances whole 0.02
 * s frames with Play.Run. It then checks components, the console output captured in Play.output,
 * and the temporary PlayerPrefs file. All tests share the static engine, Input and Social state,
 * which is why the assembly turns off parallel test runs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test for each job the game does, through the example's scenes.
public class JobTests
{
	[Fact]
	public void ModeClickPicksTheModeHidesTheBannerAndLoadsTheGame()
	{
		// Title has already run 5 frames of the title scene; the banner is shown first so the mode
		// click has a visible banner to hide.
		Play.Title();
		Admob.show();
		GameObject.Find("UIEvents").SendMessage("SelectMode", "T");
		// One frame is enough but needed: LoadLevel only records a pending level, so the switch to
		// level 1 appears only once this frame ends.
		Play.Run(0.02f);

		Assert.Equal("T", UIEvents.GetMode());
		Assert.Contains("Banner hidden", Play.output.ToString());
		Assert.Equal(1, Application.loadedLevel);
		Assert.NotNull(GameObject.FindWithTag("Player"));
	}

	[Fact]
	public void AxesDriveTheCar()
	{
		Play.Game("F");
		// The traffic controller's car limit is zeroed before the first frame of driving.
		Play.Get<AICarController>("AICarController").carNumLimit = 0;
		CarControl car = Play.Car;
		Input.SetAxis("Vertical", 1);
		// 4 s is 200 frames of full throttle; the car must pass 15 with revs above 0.3 and a gear
		// past the first, read by reflection.
		Play.Run(4);
		Assert.True(car.CurrentSpeed > 15 && car.RevsFactor > 0.3f && (int)Play.Field(car, "GearNum") > 0);

		Input.SetAxis("Horizontal", 1);
		// Half a second, 25 frames, of full right steer must turn the wheels past 10 and carry the
		// car to positive x, leaving a skid trail and skid sound.
		Play.Run(0.5f);
		Assert.True(car.CurrentSteerAngle > 10 && car.transform.position.x > 0);
		Assert.NotNull(GameObject.Find("SkidTrail"));
		Assert.True(car.skidSource.volume > 0);

		Input.SetAxis("Horizontal", 0);
		// Full reverse input while still rolling forward counts as braking, which also turns the
		// back light red.
		Input.SetAxis("Vertical", -1);
		Play.Run(0.1f);
		Assert.Equal(1, car.BrakeInput);
		Assert.Equal(new Color(1, 0, 0, 2), car.transform.FindChild("backLight").GetComponent<Renderer>().material.color);
		// Held for 5 s more, the same input stops the car and then drives it backward below -1.
		Play.Run(5);
		Assert.True(car.CurrentSpeed < -1);
	}

	[Fact]
	public void EngineSoundFollowsTheRevsAndTheSimpleOneMutesWithTheCar()
	{
		Play.Game("N");
		CarSound sound = Play.Car.GetComponent<CarSound>();
		Input.SetAxis("Vertical", 1);
		Play.Run(3);
		AudioSource lowAccel = (AudioSource)Play.Field(sound, "lowAccel"), highDecel = (AudioSource)Play.Field(sound, "highDecel");
		// The low acceleration source's pitch is expected to be 1 plus 3 times the revs factor, to
		// 3 decimals, while the high deceleration source stays silent at full throttle.
		Assert.Equal(1 + 3 * Play.Car.RevsFactor, lowAccel.pitch, 3);
		Assert.True(lowAccel.volume > 0 && lowAccel.isPlaying);
		Assert.Equal(0, highDecel.volume);

		Play.Game("N");
		sound = Play.Car.GetComponent<CarSound>();
		// Second run: with the simple sound setting on, disabling the car for 5 frames must
		// silence the high acceleration source and disable the sound component itself.
		sound.simple = true;
		Play.Run(0.1f);
		Play.Car.enabled = false;
		Play.Run(0.1f);
		Assert.Equal(0, ((AudioSource)Play.Field(sound, "highAccel")).volume);
		Assert.False(sound.enabled);
	}

	[Fact]
	public void CameraFollowsTheCarCentredOnX()
	{
		Play.Game("F");
		Play.Get<AICarController>("AICarController").carNumLimit = 0;
		Input.SetAxis("Vertical", 1);
		Input.SetAxis("Horizontal", 0.3f);
		// Three seconds of throttle with slight right steer move the car off x = 0, so the
		// centring check below means something.
		Play.Run(3);
		// Damped: it settles on the offset once the car is held still.
		Play.Car.GetComponent<Rigidbody>().isKinematic = true;
		Play.Run(1);
		Vector3 offset = Camera.main.transform.position - Play.Car.transform.position;
		Assert.True(Play.Car.transform.position.x > 1);
		// After 50 frames with the body kinematic, the camera sits straight behind the car: 0
		// across, 1.9 up and 6 back.
		Assert.Equal(0, offset.x, 3);
		Assert.Equal(1.9f, offset.y, 3);
		Assert.Equal(-6, offset.z, 3);
	}

	[Fact]
	public void TippedSlowCarIsSetUprightAfterThreeSeconds()
	{
		Play.Game("F");
		// 5 frames let the car settle before it is turned upside down about z.
		Play.Run(0.1f);
		Transform car = Play.Car.transform;
		car.rotation = Quaternion.Euler(0, 0, 180);
		// 2.9 s is 145 frames, still under three seconds; the next 10 frames pass that mark, and
		// the car must then stand upright at height 1.6.
		Play.Run(2.9f);
		Assert.True(car.up.y < 0);
		Play.Run(0.2f);
		Assert.True(car.up.y > 0.99f);
		Assert.Equal(1.6f, car.position.y, 3);
	}

	[Fact]
	public void RoadKeepsTwoBlocksAheadOfTheCamera()
	{
		Play.Game("F");
		Input.SetAxis("Vertical", 1);
		// 20 s of throttle is 1000 frames and takes the camera past z 600, so the check runs after
		// long travel.
		Play.Run(20);

		float cam = Camera.main.transform.position.z;
		float[] z = Play.Get<BlockManager>("BlockManager").blocks.Select(b => b.position.z - cam).OrderBy(d => d).ToArray();
		Assert.True(cam > 600);
		// The three counts cover every offset, so exactly five blocks are expected: two more than
		// 100 behind the camera, one within 100, two more than 100 ahead, each 200 from the next.
		Assert.Equal(new[] { 2, 1, 2 }, new[] { z.Count(d => d < -100), z.Count(d => d >= -100 && d <= 100), z.Count(d => d > 100) });
		for (int i = 1; i < z.Length; i++) { Assert.Equal(200, z[i] - z[i - 1], 0.01); }
	}

	[Fact]
	public void TrafficSpawnsInLanesMovesAndIsRecycledNearThePlayer()
	{
		Play.Game("F");
		Input.SetAxis("Vertical", 1);
		// Positions are sampled after 1 s so each car's z can be compared after 20 s more; a car
		// that neither moved nor was recycled would keep its z.
		Play.Run(1);
		AICar[] cars = Play.AICars();
		float[] z = cars.Select(c => c.transform.position.z).ToArray();
		Play.Run(20);

		Assert.Equal(12, cars.Length);
		Assert.Equal(12, Play.Get<AICarController>("AICarController").carsNum);
		float player = Play.Car.transform.position.z;
		Assert.True(player > 600);
		for (int i = 0; i < cars.Length; i++)
		{
			Assert.InRange(cars[i].transform.position.x, -5.6f, 5.6f);
			Assert.True(cars[i].speed >= 15 && cars[i].speed <= 25);
			// Every car must be within its destroy distance plus 10 m of the player, with lane x
			// within ±5.6 and speed from 15 to 25.
			Assert.True(Mathf.Abs(cars[i].transform.position.z - player) <= cars[i].destroyDistance + 10);
			Assert.NotEqual(z[i], cars[i].transform.position.z);
		}
	}

	[Fact]
	public void CrashedCarFlashesHonksAndRespawnsAndTheHardCrashResetsThePlayerInModeF()
	{
		Play.Game("F");
		Play.Run(1);
		// Crash puts the first AI car 10 m behind the player in its lane and steps frames until
		// the AI reports a crash or 100 frames pass.
		AICar ai = Play.Crash(-10);
		Assert.True(ai.crashed && Play.Car.immobilized);
		Assert.True(Play.Car.hardCrash.isPlaying);
		// 17 frames in, the AI honks with one of its horn clips and its renderer is off.
		Play.Run(0.34f);
		Assert.True(ai.GetComponent<AudioSource>().isPlaying);
		Assert.Contains(ai.GetComponent<AudioSource>().clip, ai.horn);
		Assert.False(ai.GetComponent<Renderer>().enabled);
		// At 1 s in total the player is back at x 0 and moving forward at 10.
		Play.Run(0.66f);
		Assert.Equal(0, Play.Car.transform.position.x);
		Assert.Equal(10, Play.Car.GetComponent<Rigidbody>().velocity.z, 1);
		// After 1.5 s more both crash states are cleared and the AI car is visible again over 50 m
		// from the player.
		Play.Run(1.5f);
		Assert.False(ai.crashed || Play.Car.immobilized);
		Assert.True(ai.GetComponent<Renderer>().enabled);
		Assert.True(Mathf.Abs(ai.transform.position.z - Play.Car.transform.position.z) > 50);
		Assert.True(Play.Car.enabled);
	}

	[Fact]
	public void PlayMenuCountsTopSpeedDistanceAverageScoreAndTime()
	{
		Play.Game("F");
		Play.Get<AICarController>("AICarController").carNumLimit = 0;
		Input.SetAxis("Vertical", 1);
		Play.Run(10);
		PlayMenu menu = Play.Get<PlayMenu>("PlayMenu");
		float z = Play.Car.transform.position.z;
		// Expected readings: distance in km is z / 1000, score is that distance in whole metres,
		// time in ms is within 30 of the 10000 run, top speed is the current m/s times 3.6, and
		// average speed is km per hour from km and ms.
		Assert.Equal(z / 1000, menu.GetDistance(), 2);
		Assert.Equal((int)(menu.GetDistance() * 1000), menu.GetScore());
		Assert.InRange(menu.GetTime(), 9970, 10030);
		Assert.Equal(Play.Car.CurrentSpeed * 3.6f, menu.GetmaxSpeed(), 1);
		Assert.Equal(menu.GetDistance() / (menu.GetTime() / 1000f) * 3600, menu.GetavgSpeed(), 1);
	}

	[Fact]
	public void ThrottleRunInModeNEndsInGameOverWithTheScoreKept()
	{
		Play.Game("N");
		Input.SetAxis("Vertical", 1);
		Play.Run(40);
		// After 40 s of throttle an AI car 10 m ahead is hit; the result is read 1.5 s later while
		// it still counts up, then again after 2 s, when it must equal the full score.
		Play.Crash(10);
		Play.Run(1.5f);
		Text result = Play.Get<Text>("Result");
		int counted = int.Parse(result.text);
		Play.Run(2);

		int score = Play.Get<PlayMenu>("PlayMenu").GetScore();
		string printed = Play.output.ToString();
		Assert.True(Play.Get<Canvas>("GameOver").enabled && !Play.Get<Canvas>("PlayMenu").enabled);
		Assert.True(Play.Get<Animator>("GameOver").GetBool("Open"));
		// Game over loads the banner; this run reaches both speed achievements but not the 10 km
		// one, and posts its score to the best-score board.
		Assert.Contains("Banner YOUR_ADMOB_BANNER_AD_UNIT_ID loaded", printed);
		Assert.True(counted > 0 && counted < score);
		Assert.Equal(score.ToString(), result.text);
		Assert.Equal(Color.red, result.color);
		// The temp prefs file starts empty, so this first score is a record, shown in red and
		// stored under SCORE.
		Assert.True(Play.Get<Text>("NewRecord").enabled);
		Assert.Equal(score, PlayerPrefs.GetInt("SCORE"));
		Assert.Contains("ReportProgress YOUR_ACHIEVEMENT_ID_250_KMH", printed);
		Assert.Contains("ReportProgress YOUR_ACHIEVEMENT_ID_280_KMH", printed);
		Assert.DoesNotContain("YOUR_ACHIEVEMENT_ID_10_KM", printed);
		Assert.Contains("ReportScore YOUR_LEADERBOARD_ID_BEST_SCORE " + score, printed);
		Assert.NotNull(GameObject.Find("Buttons"));
	}

	[Fact]
	public void BannerIsLoadedOnceThenShownAndHidden()
	{
		Play.Title();
		// Title cleared the static banner by reflection, so the first show loads it and the second
		// only shows it.
		Admob.show();
		Admob.show();
		Admob.hide();
		// Only console lines starting with Banner are compared, trimmed so a carriage return left
		// by splitting on newline does not matter.
		Assert.Equal(new[] { "Banner YOUR_ADMOB_BANNER_AD_UNIT_ID loaded, shown at Top", "Banner shown", "Banner hidden" },
			Play.output.ToString().Split('\n').Where(l => l.StartsWith("Banner")).Select(l => l.Trim()));
	}

	[Fact]
	public void BackKeyReturnsToTitleThenExitPopupQuits()
	{
		Play.Game("N");
		Play.Run(0.1f);
		Engine.Pause(true);
		Engine.Pause(false);
		GameFeat.loadGF();
		Input.Press(KeyCode.Escape);
		// A pressed key lasts one frame; 2 frames let the first Escape leave the game for the
		// title before quitting is checked.
		Play.Run(0.04f);
		Assert.Equal(0, Application.loadedLevel);
		Assert.False(Application.quitting);
		Input.Press(KeyCode.Escape);
		// The second Escape, on the title, calls loadExitPopupAd; the Android stub at once sends
		// didFinishGameFeatPopup to the object named by its last argument, here GameFeat, and the
		// test expects Application.Quit to follow.
		Play.Run(0.04f);

		string printed = Play.output.ToString();
		Assert.True(Application.quitting);
		Assert.True(printed.Split('\n').Count(l => l.Contains("activateGF")) >= 2);
		Assert.Contains("GameFeatAppController.show(com.unity3d.player.UnityPlayer.currentActivity)", printed);
		Assert.Contains("loadExitPopupAd(com.unity3d.player.UnityPlayer.currentActivity, GameFeat)", printed);
	}

	[Fact]
	public void SignInPromptHidesOnlyWhenSignedIn()
	{
		Play.Title();
		GameObject prompt = GameObject.Find("Massanger");
		// With sign-in refused the callback gets false and the prompt must stay active; once
		// sign-in is allowed the prompt hides.
		Social.refuseSignIn = true;
		prompt.SendMessage("ClickedSignin");
		Assert.True(prompt.activeSelf);

		Social.refuseSignIn = false;
		prompt.SendMessage("ClickedSignin");
		Assert.False(prompt.activeSelf);

		// The signed-in state kept by Social's static user outlives the reload, and the reloaded
		// title then has no Massanger object.
		Engine.Load(0);
		Assert.Null(GameObject.Find("Massanger"));
	}

	[Fact]
	public void DebugKeysSaveScreenshotsAndEraseTheBests()
	{
		Play.Game("N");
		// SCORE is stored so the erase can be seen, and the screenshot file is deleted first so
		// its existence proves S wrote it.
		PlayerPrefs.SetInt("SCORE", 500);
		File.Delete("captureS.png");
		Input.Press(KeyCode.S);
		Input.Press(KeyCode.L);
		Input.Press(KeyCode.D);
		// All three keys are pressed in one frame: S saves captureS.png, L asks for captureL.png
		// at 2x, and D erases the prefs, so SCORE reads back as the default 0.
		Play.Run(0.02f);

		Assert.True(File.Exists("captureS.png"));
		Assert.Contains("CaptureScreenshot captureL.png at 2x", Play.output.ToString());
		Assert.Equal(0, PlayerPrefs.GetInt("SCORE"));
	}
}
