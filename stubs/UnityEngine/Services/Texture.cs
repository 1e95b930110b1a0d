// Stand-in for UnityEngine.Texture (Unity engine): a size only; no pixels are kept.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }

		protected Texture() {
			Resources.Track(this);
		}
	}
}
