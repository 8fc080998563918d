// The example host: plays Unity's part. It loads the title and runs frames of 0.02 s, driven by the
// input script named on the command line; it prints a status line each game second.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main(string[] args)
	{
		string[][] script = File.ReadAllLines(args[0]).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
			.Where(w => w.Length > 1 && !w[0].StartsWith("#")).ToArray();
		Scenes.Register();
		Engine.Load(0);
		int next = 0;
		bool ended = false;
		while (!ended && !Application.quitting)
		{
			for (; next < script.Length && float.Parse(script[next][0], CultureInfo.InvariantCulture) <= Time.time + 0.001f; next++)
			{
				ended |= Apply(script[next]);
			}
			Engine.Frame();
			if (Engine.frameCount % 50 == 0) { Console.WriteLine(Status()); }
		}
	}

	// One command: click <object> <method> [arg], axis <name> <value>, key <KeyCode>, pause, resume, end.
	static bool Apply(string[] c)
	{
		Console.WriteLine("> " + string.Join(" ", c));
		switch (c[1])
		{
			case "click": GameObject.Find(c[2]).SendMessage(c[3], c.Length > 4 ? c[4] : null); break;
			case "axis": Input.SetAxis(c[2], float.Parse(c[3], CultureInfo.InvariantCulture)); break;
			case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), c[2])); break;
			case "pause": Engine.Pause(true); break;
			case "resume": Engine.Pause(false); break;
			case "end": return true;
		}
		return false;
	}

	static string Status()
	{
		string line = string.Format(CultureInfo.InvariantCulture, "t={0:0.0} level={1}", Time.time, Application.loadedLevel);
		GameObject car = GameObject.FindWithTag("Player");
		if (car == null) { return line; }
		int near = Engine.objects.Count(g => g.layer == 8 && Mathf.Abs(g.transform.position.z - car.transform.position.z) < 50);
		PlayMenu menu = GameObject.Find("PlayMenu").GetComponent<PlayMenu>();
		line += string.Format(CultureInfo.InvariantCulture, " z={0:0.0} x={1:0.0} speed={2:0} km/h cars<50m={3} score={4} time={5}",
			car.transform.position.z, car.transform.position.x, car.GetComponent<CarControl>().CurrentSpeed * 3.6f, near, menu.GetScore(), PlayMenu.TimeFormat(menu.GetTime()));
		GameObject over = GameObject.Find("GameOver");
		if (over.GetComponent<Canvas>().enabled)
		{
			line += " | result=" + Text("Result") + " best=" + Text("Best") + (GameObject.Find("NewRecord").GetComponent<Text>().enabled ? " NEW RECORD" : "");
		}
		return line;
	}

	static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
}
