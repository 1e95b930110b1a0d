// Stand-in for Facebook.InitDelegate (Facebook Unity SDK ~v5/6): called when FB.Init has finished.
namespace Facebook
{
	public delegate void InitDelegate();
}
