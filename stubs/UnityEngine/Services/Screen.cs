// Stand-in for UnityEngine.Screen (Unity engine): a fixed-size screen the host may resize; sleepTimeout is kept as state.
namespace UnityEngine
{
	public sealed class Screen
	{
		/// <summary>Screen size in pixels; the host may set it (the default is a 640x960 portrait phone).</summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		/// <summary>Host/test reset: default size and sleep setting.</summary>
		public static void ResetState() {
			width = 640;
			height = 960;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
