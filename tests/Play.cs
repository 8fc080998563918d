// Runs the example's scenes as the host does: a fresh engine, the title, then a mode's click.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static StringWriter output;

	public static void Title()
	{
		Engine.Reset();
		PlayerPrefs.path = Path.GetTempFileName();
		typeof(Admob).GetField("bannerView", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		output = new StringWriter();
		Console.SetOut(output);
		Scenes.Register();
		Engine.Load(0);
		Run(0.1f);
	}

	public static void Game(string mode)
	{
		Title();
		GameObject.Find("UIEvents").SendMessage("SelectMode", mode);
		Run(0.02f);
	}

	public static CarControl Car { get { return Get<CarControl>("Car"); } }

	public static AICar[] AICars() { return Engine.objects.Select(g => g.GetComponent<AICar>()).Where(c => c != null).ToArray(); }

	// Puts an AI car in the player's lane, dz from it, and runs until they hit.
	public static AICar Crash(float dz)
	{
		AICar ai = AICars()[0];
		ai.transform.position = new Vector3(Car.transform.position.x, 0, Car.transform.position.z + dz);
		for (int i = 0; i < 100 && !ai.crashed; i++) { Engine.Frame(); }
		return ai;
	}

	public static void Run(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) { Engine.Frame(); }
	}

	public static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

	public static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}
}
