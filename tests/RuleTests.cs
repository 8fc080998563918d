/*
 * Checks the thresholds the jobs rest on: braking, reversing, gear steps and crash strengths for
 * the player car, lane changes and respawn spacing for traffic, and the game-over record rules
 * with the time format. Each test rebuilds a game with Play.Game, then forces state directly by
 * setting velocities, positions and fields, sending collisions through SendMessage or relinking
 * traffic lists, before stepping a few frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests
{
	[Fact]
	public void CarControlBrakesAboveThreeReversesBelowShiftsAGearAStepAndCrashesHardAboveThirteen()
	{
		Play.Game("F");
		Play.Run(0.1f);
		CarControl car = Play.Car;
		Rigidbody body = car.GetComponent<Rigidbody>();
		Input.SetAxis("Vertical", -1);
		// Reverse input at 3.5 forward is above the threshold of 3, so it brakes; at 2.5 it
		// reverses instead; forward input at -3.5 brakes as well.
		body.velocity = new Vector3(0, 0, 3.5f);
		Play.Run(0.04f);
		Assert.Equal(1, car.BrakeInput);
		body.velocity = new Vector3(0, 0, 2.5f);
		Play.Run(0.04f);
		Assert.True(car.BrakeInput == 0 && car.AccelInput < 0);
		Input.SetAxis("Vertical", 1);
		body.velocity = new Vector3(0, 0, -3.5f);
		Play.Run(0.04f);
		Assert.Equal(1, car.BrakeInput);

		// At 90% of top speed the gear moves a step at a time: 1 after one frame, the top gear
		// numGears - 1 after 10 more, and one frame at rest drops it a single step.
		body.velocity = new Vector3(0, 0, 0.9f * car.maxSpeed);
		Play.Run(0.02f);
		Assert.Equal(1, Play.Field(car, "GearNum"));
		Play.Run(0.2f);
		Assert.Equal(car.numGears - 1, Play.Field(car, "GearNum"));
		body.velocity = Vector3.zero;
		Play.Run(0.02f);
		Assert.Equal(car.numGears - 2, Play.Field(car, "GearNum"));

		GameObject ai = Play.AICars()[0].gameObject;
		// The rail gets layer 9; after the rail hit at 20 and the wall hit at 6.5, the soft crash
		// volume must read 0.5.
		GameObject rail = new GameObject("Rail") { layer = 9 }, wall = new GameObject("Wall");
		car.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = rail, relativeVelocity = new Vector3(0, 0, 20) });
		car.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = wall, relativeVelocity = new Vector3(0, 0, 6.5f) });
		Assert.Equal(0.5f, car.softCrash.oneShotVolume, 3);
		// A hit on an AI car at 13 is still soft, at volume 0.8, and crashes the AI; 13.5 is above
		// thirteen and plays the hard crash and immobilizes the player.
		car.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = ai, relativeVelocity = new Vector3(0, 0, 13) });
		Assert.Equal(0.8f, car.softCrash.oneShotVolume, 3);
		Assert.True(ai.GetComponent<AICar>().crashed);
		Assert.False(car.hardCrash.isPlaying || car.immobilized);
		car.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = ai, relativeVelocity = new Vector3(0, 0, 13.5f) });
		Assert.True(car.hardCrash.isPlaying && car.immobilized);
	}

	[Fact]
	public void TrafficLeavesAnOuterLaneOnlyWithRoomForAFasterLeaderAndSpacesRespawns()
	{
		Play.Game("F");
		AICarController traffic = Play.Get<AICarController>("AICarController");
		// With two cars allowed in a single lane at -5.6, they spawn with destroy distances 100
		// and 115, 15 m apart in z.
		traffic.carNumLimit = 2;
		traffic.lane = new[] { new AICarController.laneParam(-5.6f, false) };
		Play.Run(0.04f);
		AICar[] cars = Play.AICars().OrderBy(c => c.destroyDistance).ToArray();
		Assert.Equal(new[] { 100f, 115f }, cars.Select(c => c.destroyDistance));
		Assert.Equal(15, cars[0].transform.position.z - cars[1].transform.position.z, 0);

		Play.Game("F");
		traffic = Play.Get<AICarController>("AICarController");
		traffic.carNumLimit = 3;
		Play.Run(0.04f);
		cars = Play.AICars();
		// carsonLanes holds one linked list per lane; the helper below moves each car's node
		// between them so the lists agree with laneNum.
		LinkedList<AICar>[] lanes = (LinkedList<AICar>[])Play.Field(traffic, "carsonLanes");
		// The leader at 60 m doing 15 and a follower at 40 m doing 25 share a lane; a third car is in
		// another. Gives the follower's lane after one tick.
		System.Func<int, int, float, float, int> followerLane = (lane, otherLane, otherZ, otherSpeed) =>
		{
			float[] z = { 60, 40, otherZ }, speed = { 15, 25, otherSpeed };
			int[] laneOf = { lane, lane, otherLane };
			for (int i = 0; i < 3; i++)
			{
				LinkedListNode<AICar> node = (LinkedListNode<AICar>)Play.Field(cars[i], "node");
				node.List.Remove(node);
				lanes[laneOf[i]].AddLast(node);
				cars[i].laneNum = laneOf[i];
				cars[i].speed = cars[i].defultSpeed = speed[i];
				// Each car starts at its lane's x with speed and default speed equal to the given
				// value.
				cars[i].transform.position = new Vector3(traffic.lane[laneOf[i]].position, 0, z[i]);
			}
			Play.Run(0.1f);
			return cars[1].laneNum;
		};
		// Lane 1 is empty and the third car is in lane 2 at 80, so the follower moves from lane 0
		// to lane 1 at side speed 1.5.
		Assert.Equal(1, followerLane(0, 2, 80, 20));
		Assert.Equal(1.5f, cars[1].sideSpeed);
		// A car in lane 1 at 35, close beside the follower at 40, keeps it in lane 0, slowed from
		// 25 to 24 behind the leader.
		Assert.Equal(0, followerLane(0, 1, 35, 20));
		Assert.Equal(24, cars[1].speed);
		// A lane 1 car at 70 doing 10 is slower than the leader's 15, so the follower stays in
		// lane 0.
		Assert.Equal(0, followerLane(0, 1, 70, 10));
		// Starting in lane 1 with the third car in lane 3, the follower stays in lane 1 and slows
		// to 24.
		Assert.Equal(1, followerLane(1, 3, 90, 20));
		Assert.Equal(24, cars[1].speed);
	}

	static bool Record(string mode, int best, float km, float seconds, out int kept)
	{
		Play.Game(mode);
		Play.Run(0.02f);
		Play.Car.enabled = false;
		PlayMenu menu = Play.Get<PlayMenu>("PlayMenu");
		Scenes.Set(menu, "distance", km);
		Scenes.Set(menu, "time", seconds);
		PlayerPrefs.SetInt(mode == "N" ? "SCORE" : "TIME", best);
		Play.Get<GameOver>("GameOver").End();
		Play.Run(3);
		kept = PlayerPrefs.GetInt(mode == "N" ? "SCORE" : "TIME");
		return Play.Get<Text>("NewRecord").enabled;
	}

	[Fact]
	public void GameOverCountsATieAsAScoreRecordALowerTimeAsATimeRecordAndAnyFirstRun()
	{
		int kept;
		// Mode N: 0.5 km scores 500, and a tie with 500 is a record; against 501 it is not, and
		// 501 stays.
		Assert.True(Record("N", 500, 0.5f, 10, out kept) && kept == 500);
		Assert.False(Record("N", 501, 0.5f, 10, out kept) || kept != 501);
		// Mode T: 10 s is 10000 ms; beating 10010 is a record and stores 10000, losing to 9990
		// keeps 9990, and a stored 0 counts as a first run, so it is a record.
		Assert.True(Record("T", 10010, 1, 10, out kept) && kept == 10000);
		Assert.False(Record("T", 9990, 1, 10, out kept) || kept != 9990);
		Assert.True(Record("T", 0, 1, 10, out kept) && kept == 10000);
		Assert.Equal("0:10.00", Play.Get<Text>("Result").text);
	}

	[Fact]
	public void TimeFormatAndTheGoalThatEndsModeTAlone()
	{
		// 83450 ms is 1 min 23.45 s; minutes are not padded but seconds are, as 605010 ms gives
		// 10:05.01.
		Assert.Equal("1:23.45", PlayMenu.TimeFormat(83450));
		Assert.Equal("10:05.01", PlayMenu.TimeFormat(605010));

		Play.Game("N");
		Input.SetAxis("Vertical", 1);
		Play.Run(30);
		// After 30 s mode N is still running past 1 km, so the distance goal ends only mode T.
		Assert.True(Play.Car.enabled && Play.Get<PlayMenu>("PlayMenu").GetDistance() > 1);

		Play.Game("T");
		Input.SetAxis("Vertical", 1);
		PlayMenu menu = Play.Get<PlayMenu>("PlayMenu");
		Play.Run(30);
		// In mode T the car stops just past 1 km, and that first finish stores its time under
		// TIME, shows it formatted and posts it to the best-time board.
		Assert.False(Play.Car.enabled);
		Assert.InRange(menu.GetDistance(), 1, 1.02f);
		Assert.Equal(menu.GetTime(), PlayerPrefs.GetInt("TIME"));
		Assert.Equal(PlayMenu.TimeFormat(menu.GetTime()), Play.Get<Text>("Result").text);
		Assert.Contains("ReportScore YOUR_LEADERBOARD_ID_BEST_TIME " + menu.GetTime(), Play.output.ToString());
	}
}
