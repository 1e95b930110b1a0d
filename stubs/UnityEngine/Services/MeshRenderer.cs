// Stand-in for UnityEngine.MeshRenderer (Unity engine): only the Renderer state; nothing is drawn.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
