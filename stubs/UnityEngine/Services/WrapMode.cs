// Stand-in for UnityEngine.WrapMode (Unity engine): how an animation behaves at its end; kept as plain state.
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}
}
