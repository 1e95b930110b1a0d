// Stand-in for UnityEngine.SpriteRenderer (Unity engine): holds its sprite and tint color; nothing is drawn.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}
}
