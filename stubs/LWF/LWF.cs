// Stand-in for LWF.LWF (LWF renderer): one loaded LWF animation file (stage size and frame rate; nothing is drawn).
namespace LWF
{
	public class LWF
	{
		/// <summary>Stage size of the loaded file; the stand-in has no data, so it is a fixed 512 x 512.</summary>
		public float width = 512f;
		public float height = 512f;

		/// <summary>Frames per second used to time clips (LWFObject counts clip lengths in frames).</summary>
		public int frameRate = 30;

		/// <summary>The name it was loaded under (LWFObject.Load's path argument).</summary>
		public string name;

		public Movie rootMovie;

		public LWF(string name) {
			this.name = name;
			rootMovie = new Movie(this, "_root");
		}

		public void SetFrameRate(int fps) {
			if (fps > 0)
				frameRate = fps;
		}
	}
}
