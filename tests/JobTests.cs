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
}
