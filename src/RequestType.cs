/// <summary>
/// The HTTP method of a RawJSONRequest.
/// </summary>
public enum RequestType {
	GET
}
