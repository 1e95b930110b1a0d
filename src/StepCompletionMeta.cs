/// <summary>
/// The loading stages SplashController waits for, as values of MetaManager.stepCompleted, which
/// each finished step raises by one. The values count those steps in load order, so two stages
/// take two steps each.
/// </summary>
public enum StepCompletionMeta {
	// NetworkManager.CheckInternetConnectivity(true)
	Initializer = 1,
	// FacebookController.LoadUserStateCoroutine
	Authentication = 2,
	// MetaManager.BackupConfigurations
	ConfigurationReady = 3,
	// MetaManager.ParseConfiguration, then CheckUpdate or the update popup's answer
	ConfigurationLoaded = 5,
	// MetaManager.LoadMeta or BackupMetaData
	MetaReady = 6,
	// MetaManager.ParseMeta, then ContentManager's bundle loading
	ContentComplete = 8
}
