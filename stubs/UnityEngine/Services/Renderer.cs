// Stand-in for UnityEngine.Renderer (Unity engine): rendering state only (enabled, sorting); nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}
}
