// Stand-in for LWF.Movie (LWF renderer): a movie clip instance; handed to event handlers.
namespace LWF
{
	public class Movie
	{
		public Movie(LWF lwf, string name) {
			this.lwf = lwf;
			this.name = name;
		}

		public LWF lwf;
		public string name;
	}
}
