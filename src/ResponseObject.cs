/// <summary>
/// The result of a Facebook/Parse step, sent boxed through SendMessage and unboxed by the
/// receiver. A struct, because the callers fill the fields of an unassigned local.
/// </summary>
public struct ResponseObject {
	public bool error;
	public string errorMessage;
}
