/// <summary>
/// Indexes UserModel's saved tutorial flags. SetTutorialCompletedForTutorialReplay resets
/// positions 0..5, so the six training names that SetTrainingTutorialsIncompleted lists come
/// first. GameConstants.TUTORIAL_ENUM_COUNT is the member count, which sizes the flag array.
/// New names go at the end so that saved flags keep their positions.
/// </summary>
public enum TutorialsEnum {
	Tutorial_Target_Beggar,
	Tutorial_Target_Crystal,
	Tutorial_Cleave_Beggars,
	Tutorial_Target_Child,
	Tutorial_Leap,
	Torch_Lighting,

	Level_1_Multiple_Enemies_Swirl,
	Level_1_Multiple_Enemies_Leap,
	Level_1_Woman_And_Truck,
	Level_1_Pistol,
	Level_1_Crystal,
	Level_1_Beggar_And_Bat,
	Level_2_Boss_Tutorial,
	Trap_Door,
	Boss_Stunning,

	// Training level (TrainingManager)
	Match3,
	Match3Reiterate,
	Match4,
	Match4Reiterate,
	Match4Burst,
	Healthbar,

	// Levels 1 to 5 (SingleplayManager)
	RealEnemyIntro,
	EnemyAttack,
	InvalidMoves,
	Match5,
	Match5Burst,
	Match5L,
	Match5LBurst,
	Match5LT,
	LightningBolt,
	MultipleWaves,
	MultipleEnemies,
	EnemyStats,

	Inventory,

	// Blockers (SingleplayManager, BlockersManager)
	BlockerDisablePegPreamble,
	BlockerDisablePegIntro,
	BlockerSwapPegPreamble,
	BlockerSwapPegIntro,
	BlockerThugPegPreamble,
	BlockerThugPegIntro,
	BlockerHauntPegPreamble,
	BlockerHauntPegIntro
}
