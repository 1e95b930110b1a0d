/// <summary>
/// The per-level difficulty values that MetaManager.GetThirdWrapperAttribute reads.
/// </summary>
public enum ThirdWrapperAttributes {
	HoursRequiredToTriggerOYeah,
	AttemptsRequiredBeforeOYeahHours,
	AttemptsRequiredAfterOYeahHours,
	RideLinearIncrement
}
