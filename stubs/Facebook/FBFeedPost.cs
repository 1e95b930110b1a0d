// Stand-in helper for the Facebook Graph API (Facebook stand-in): a post the game made with FB.API("/me/feed", POST).
using System.Collections.Generic;

public class FBFeedPost
{
	public string id;
	public string userId;
	public Dictionary<string, string> formData = new Dictionary<string, string>();
}
