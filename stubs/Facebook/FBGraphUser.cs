// Stand-in helper for the Facebook Graph API (Facebook stand-in): a person of the in-memory graph (the player or a friend).
public class FBGraphUser
{
	public string id;
	public string name;
	public string pictureUrl;
	public string coverUrl;

	public FBGraphUser(string id, string name) {
		this.id = id;
		this.name = name;
		pictureUrl = "https://graph.facebook.local/" + id + "/picture";
		coverUrl = "https://graph.facebook.local/" + id + "/cover";
	}
}
