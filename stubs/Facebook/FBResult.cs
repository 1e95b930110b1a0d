// Stand-in for FBResult (Facebook Unity SDK ~v5/6): the answer handed to a FacebookDelegate.
public class FBResult
{
	public FBResult(string text, string error = null) {
		Text = text;
		Error = error;
	}

	/// <summary>The reply body (JSON text from the Graph API, or the SDK's own JSON for login/dialogs).</summary>
	public string Text { get; private set; }

	/// <summary>Null or empty when the call succeeded.</summary>
	public string Error { get; private set; }

	public override string ToString() {
		return string.IsNullOrEmpty(Error) ? Text : "error: " + Error;
	}
}
