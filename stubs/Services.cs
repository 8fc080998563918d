// Stand-in for UnityEngine's Time, Input, Application, PlayerPrefs, Social (Play Games sign-in,
// achievements, leaderboards) and Android bridge. Unity, Play Games and the GameFeat SDK are not on
// these machines: outside services print each call on one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return 0.02f; } }
		public static float time { get; internal set; }
	}

	public enum KeyCode { D, Escape, L, S }

	// The host feeds the axes and key presses; a key pressed in one frame is released in the next.
	public static class Input
	{
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		public static float GetAxis(string axisName) { float value; axes.TryGetValue(axisName, out value); return value; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void Press(KeyCode key) { down.Add(key); }

		internal static void EndFrame()
		{
			up = down;
			down = new HashSet<KeyCode>();
		}

		internal static void Clear()
		{
			axes.Clear();
			down.Clear();
			up.Clear();
		}
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static bool quitting { get; internal set; }

		// Takes effect at the end of the frame.
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }

		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			quitting = true;
		}

		// No renderer here: the file is a blank placeholder.
		public static void CaptureScreenshot(string filename, int superSize = 1)
		{
			File.WriteAllBytes(filename, new byte[0]);
			Console.WriteLine("CaptureScreenshot " + filename + " at " + superSize + "x");
		}
	}

	// Kept in a file of key=value lines, so values survive a restart.
	public static class PlayerPrefs
	{
		public static string path = "PlayerPrefs.txt";

		static Dictionary<string, int> Read()
		{
			if (!File.Exists(path)) { return new Dictionary<string, int>(); }
			return File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
		}

		static void Write(Dictionary<string, int> prefs) { File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value)); }

		public static int GetInt(string key) { int value; Read().TryGetValue(key, out value); return value; }

		public static void SetInt(string key, int value)
		{
			Dictionary<string, int> prefs = Read();
			prefs[key] = value;
			Write(prefs);
		}

		public static void DeleteAll() { Write(new Dictionary<string, int>()); }
	}

	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = !refuseSignIn;
				Console.WriteLine("Social.Authenticate: " + (authenticated ? "signed in" : "refused"));
				callback(authenticated);
			}
		}

		// Sign-in succeeds, as Unity's own local user does, unless a test sets this.
		public static bool refuseSignIn;
		static LocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Console.WriteLine("Social.ReportProgress " + achievementID + " " + progress);
			callback(true);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Console.WriteLine("Social.ReportScore " + board + " " + score);
			callback(true);
		}

		internal static void Clear()
		{
			refuseSignIn = false;
			user.authenticated = false;
		}
	}

	public class AndroidJavaObject
	{
		protected string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public void Call(string methodName, params object[] args) { Console.WriteLine("Android " + className + "." + methodName + "(" + string.Join(", ", args) + ")"); }

		public override string ToString() { return className; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(className + "." + fieldName); }

		// GameFeat's exit popup closes at once and calls back the object named in its last argument.
		public void CallStatic(string methodName, params object[] args)
		{
			Call(methodName, args);
			if (methodName == "loadExitPopupAd") { GameObject.Find((string)args[args.Length - 1]).SendMessage("didFinishGameFeatPopup", "closed"); }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}
