// Stand-in for Facebook.HttpMethod (Facebook Unity SDK ~v5/6): the verb of an FB.API call.
namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}
}
