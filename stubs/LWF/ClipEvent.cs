// Stand-in helper for LWF animation data (LWF renderer): an event a clip raises at some frame, as the real .lwf files carry.
namespace LWF
{
	/// <summary>
	/// "Clip <see cref="clip"/> of an LWF whose name (or a parent object's name) contains <see cref="nameContains"/>
	/// raises <see cref="eventName"/> at frame <see cref="frame"/>". An empty nameContains matches every LWF.
	/// </summary>
	public class ClipEvent
	{
		public string nameContains;
		public string clip;
		public float frame;
		public string eventName;

		public ClipEvent(string nameContains, string clip, float frame, string eventName) {
			this.nameContains = nameContains;
			this.clip = clip;
			this.frame = frame;
			this.eventName = eventName;
		}
	}
}
