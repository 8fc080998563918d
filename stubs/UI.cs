// Stand-in for Unity's UnityEngine.UI (Unity is not on these machines): the state the scripts set.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = new Color(1, 1, 1);
	}

	public class Image : Behaviour { }
}
