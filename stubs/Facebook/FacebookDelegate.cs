// Stand-in for Facebook.FacebookDelegate (Facebook Unity SDK ~v5/6): the callback of FB.Login, FB.API and FB.AppRequest.
namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
}
