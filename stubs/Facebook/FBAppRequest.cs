// Stand-in helper for the Facebook Graph API (Facebook stand-in): one app request of the in-memory graph, to one recipient.
using System;

public class FBAppRequest
{
	/// <summary>The Graph id of this request for its recipient: "&lt;requestId&gt;_&lt;toId&gt;" (what DELETE takes).</summary>
	public string id;
	/// <summary>The id shared by all recipients of one FB.AppRequest call.</summary>
	public string requestId;
	public string fromId;
	public string fromName;
	public string toId;
	public string toName;
	public string message;
	public string data;
	public string title;
	public DateTime createdTime;
}
