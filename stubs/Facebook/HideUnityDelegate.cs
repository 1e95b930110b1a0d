// Stand-in for Facebook.HideUnityDelegate (Facebook Unity SDK ~v5/6): told when a Facebook dialog hides or shows the game.
namespace Facebook
{
	public delegate void HideUnityDelegate(bool isUnityShown);
}
