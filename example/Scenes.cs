// Scene 0 (title) and scene 1 (game), built in code as Unity would load them, inspector values included.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		Engine.Register(0, Title);
		Engine.Register(1, Game);
	}

	// Sets a field as Unity's loader does, private [SerializeField] ones too.
	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static AudioClip Clip(float length) { return new AudioClip { length = length }; }

	static void Title()
	{
		Make("UIEvents").AddComponent<UIEvents>();
		Make("Massanger").AddComponent<Massanger>();
		Make("Admob").AddComponent<Admob>();
		Make("GameFeat").AddComponent<GameFeat>();
	}

	static void Game()
	{
		GameObject cam = Make("Main Camera", null, 0, 2.5f, -6);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<CarCamera>();

		GameObject car = Make("Car", null, 0, 0.6f, 0);
		car.tag = "Player";
		car.AddComponent<Rigidbody>().mass = 1200;
		car.AddComponent<BoxCollider>().size = new Vector3(1.7f, 1.4f, 4.4f);
		CarControl control = car.AddComponent<CarControl>();
		control.maxSpeed = 85;
		control.maxTorque = 1500;
		control.minTorque = 400;
		control.brakePower = 1500;
		control.slipThreshold = 4;
		control.hardCrash = car.AddComponent<AudioSource>();
		control.softCrash = car.AddComponent<AudioSource>();
		control.softCrash.clip = Clip(0.5f);
		control.skidSource = car.AddComponent<AudioSource>();
		GameObject skidTrail = Make("SkidTrail");
		Engine.Prefab(skidTrail);
		control.skidTrailPrehab = skidTrail.transform;
		CarSound sound = car.AddComponent<CarSound>();
		sound.lowAccelClip = Clip(2);
		sound.lowDecelClip = Clip(2);
		sound.highAccelClip = Clip(2);
		sound.highDecelClip = Clip(2);
		car.AddComponent<CarSelfRighting>();
		car.AddComponent<CarUserControl>();
		Make("backLight", car.transform, 0, 0.3f, -2.2f).AddComponent<Renderer>().material.color = new Color(0.5f, 0, 0);
		for (int i = 0; i < 4; i++)
		{
			GameObject w = Make("Wheel" + i, car.transform, i % 2 == 0 ? -0.8f : 0.8f, -0.3f, i < 2 ? 1.3f : -1.3f);
			w.AddComponent<WheelCollider>().radius = 0.5f;
			Wheel wheel = w.AddComponent<Wheel>();
			wheel.steerable = i < 2;
			wheel.powered = i >= 2;
			wheel.modelTransform = Make("Model", w.transform).transform;
		}

		AICarController traffic = Make("AICarController").AddComponent<AICarController>();
		traffic.gameObject.tag = "AICarController";
		traffic.aiCar = new[] { AICarPrefab("Sedan"), AICarPrefab("Truck") };
		traffic.carNumLimit = 12;
		traffic.lowerLimitSpeed = 15;
		traffic.upperLimitSpeed = 25;
		Set(traffic, "minInterval", 15f);

		BlockManager road = Make("BlockManager").AddComponent<BlockManager>();
		road.blocks = new Transform[5];
		for (int i = 0; i < 5; i++) { road.blocks[i] = Make("Block" + i, null, 0, 0, 400 - 200 * i).transform; }
		Set(road, "interval", 200f);

		GameObject hud = Make("PlayMenu");
		hud.AddComponent<Canvas>();
		PlayMenu menu = hud.AddComponent<PlayMenu>();
		Set(menu, "goalDistance", 1f);

		GameObject over = Make("GameOver");
		over.tag = "GameOver";
		over.AddComponent<Canvas>();
		over.AddComponent<Animator>();
		GameOver gameOver = over.AddComponent<GameOver>();
		Set(gameOver, "resultText", Make("Result", over.transform).AddComponent<Text>());
		Set(gameOver, "bestText", Make("Best", over.transform).AddComponent<Text>());
		gameOver.backGround = Make("BackGround", over.transform).AddComponent<Image>();
		gameOver.playmenu = menu;
		gameOver.newRecord = Make("NewRecord", over.transform).AddComponent<Text>();
		gameOver.countSound = over.AddComponent<AudioSource>();
		gameOver.countSound.clip = Clip(1);
		gameOver.buttons = Make("Buttons", over.transform);

		Make("Capture").AddComponent<Capture>();
	}

	// Parked far behind the road until the controller places it.
	static GameObject AICarPrefab(string name)
	{
		GameObject car = Make(name, null, 0, 0, -1000);
		car.layer = 8;
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = 1500;
		body.isKinematic = true;
		car.AddComponent<BoxCollider>().size = new Vector3(1.7f, 1.4f, 4.4f);
		car.AddComponent<Renderer>();
		car.AddComponent<AudioSource>();
		car.AddComponent<AICar>().horn = new[] { Clip(0.6f), Clip(0.9f) };
		Make("Shadow", car.transform).AddComponent<Renderer>();
		Engine.Prefab(car);
		return car;
	}
}
