using UnityEngine;
using Xunit;

public class JobTests
{
	[Fact]
	public void ThrottleRunInModeNEndsInGameOverWithTheScoreKept()
	{
		Play.Game("N");
		Input.SetAxis("Vertical", 1);
		Play.Run(14);
		Input.SetAxis("Horizontal", 0.2f);
		Play.Run(0.3f);
		Input.SetAxis("Horizontal", -0.2f);
		Play.Run(0.3f);
		Input.SetAxis("Horizontal", 0);
		Play.Run(15);

		Assert.True(Play.Get<Canvas>("GameOver").enabled);
		int score = Play.Get<PlayMenu>("PlayMenu").GetScore();
		Assert.True(score > 0);
		Assert.Equal(score, PlayerPrefs.GetInt("SCORE"));
		Assert.Equal(score.ToString(), Play.Get<UnityEngine.UI.Text>("Result").text);
	}

	[Fact]
	public void RoadKeepsTwoBlocksAheadOfTheCamera()
	{
		Play.Game("F");
		Input.SetAxis("Vertical", 1);
		Play.Run(20);

		float cam = Camera.main.transform.position.z;
		float[] z = System.Array.ConvertAll(Play.Get<BlockManager>("BlockManager").blocks, b => b.position.z - cam);
		System.Array.Sort(z);
		Assert.True(cam > 600);
		Assert.Equal(new[] { 2, 1, 2 }, new[] { System.Array.FindAll(z, d => d < -100).Length, System.Array.FindAll(z, d => d >= -100 && d <= 100).Length, System.Array.FindAll(z, d => d > 100).Length });
		for (int i = 1; i < z.Length; i++) { Assert.Equal(200, z[i] - z[i - 1], 0.01); }
	}

	[Fact]
	public void SignInPromptHidesOnlyWhenSignedIn()
	{
		Play.Title();
		GameObject prompt = GameObject.Find("Massanger");
		Social.refuseSignIn = true;
		prompt.SendMessage("ClickedSignin");
		Assert.True(prompt.activeSelf);

		Social.refuseSignIn = false;
		prompt.SendMessage("ClickedSignin");
		Assert.False(prompt.activeSelf);

		Engine.Load(0);
		Assert.Null(GameObject.Find("Massanger"));
	}
}
