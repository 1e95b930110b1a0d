/// <summary>
/// Receives the server's answers to NetworkManager.VerifyInAppRequest (verified, fraud or
/// failure) and VerifyInAppConsumeRequest (claimed or failure).
/// </summary>
public interface InAppVerifyRequestDelegate {
	void OnVerifyInAppSuccess();
	void OnVerifyInAppFraud();
	void OnVerifyInAppFailure();
	void OnInAppConsumeSuccess();
	void OnInAppConsumeFailure();
}
