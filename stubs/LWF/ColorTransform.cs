// Stand-in for LWF.ColorTransform (LWF renderer): a colour multiply (r, g, b, a) and add (r, g, b, a) applied to a movie.
namespace LWF
{
	public class ColorTransform
	{
		public float multiRed, multiGreen, multiBlue, multiAlpha;
		public float addRed, addGreen, addBlue, addAlpha;

		public ColorTransform(float multiRed, float multiGreen, float multiBlue, float multiAlpha,
				float addRed, float addGreen, float addBlue, float addAlpha) {
			this.multiRed = multiRed;
			this.multiGreen = multiGreen;
			this.multiBlue = multiBlue;
			this.multiAlpha = multiAlpha;
			this.addRed = addRed;
			this.addGreen = addGreen;
			this.addBlue = addBlue;
			this.addAlpha = addAlpha;
		}
	}
}
