// Stand-in for UnityEngine.TextMesh (Unity engine): keeps its text; nothing is drawn.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
