/// <summary>
/// Passed as the popupType of GenericPopupController, which picks the icon
/// (GenericPopupViewController: 1 error, 2 message, 3 tutorial). The two-button questions
/// (rate us, quit) take the message icon, as most two-button popups do.
/// </summary>
public enum UIPopupTypes {
	TWO_BUTTON_POPUP = 2
}
